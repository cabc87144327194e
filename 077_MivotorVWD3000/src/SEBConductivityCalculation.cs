/*
 * Converts raw sensor-board counts into temperature-compensated conductivity and keeps the
 * calibration data that conversion needs. The constructor publishes the device properties and
 * commands. Initialize* methods parse comma-separated board messages into nullable factor, beta,
 * offset and coefficient fields, then call CumulateEquationParts to derive the effective cell
 * constant and choose a beta or polynomial correction. CalculateConductivity reads those fields
 * for each sample, and the caller stores the result with SaveConductivity or SaveErrorMessage.
 * Calibration commands reuse the last stored reading, check cell deviation against the limit
 * properties and send new factors to the board.
 */
using System;
using System.Threading;

using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using Mivotor.VWD3000.SensorExpansionBoard;

using CmHelpers;

namespace Mivotor.VWD3000
{
    /// <summary>
    /// One instance serves one parent device. Every property and command is created in the
    /// constructor, so it must finish before any Initialize*, calculation, reset or command method
    /// runs, because those methods update the properties directly.
    /// </summary>
    internal class SEBConductivityCalculation
    {
        /// <summary>
        /// CalculateConductivity multiplies the channel gain by this same value, written as a
        /// literal, when it forms the divisor for the counts.
        /// </summary>
        internal const int RESOLUTION = 0x200000;

        #region Members
        private IDDK m_ddk;
        private IDevice m_dev;
        private Driver m_driver;
        /// <summary>
        /// m_sebDevice supplies the board and sensor availability checks and the MainDevice channel
        /// for temperature and limit settings. Calibration results go out through m_driver.Main
        /// instead.
        /// </summary>
        private SEBDevice m_sebDevice;

        private UnitConversion m_unitConv;
        /// <summary>
        /// Set by SaveConductivity (cleared) and SaveErrorMessage. A non-empty value blocks every
        /// calibration-point and one-point command until a later reading succeeds.
        /// </summary>
        private string m_lastError;
        private string m_lastWarning;

        /// <summary>
        /// The temperature of the reading last stored by SaveConductivity. The calibration commands
        /// use it as the temperature at which the stored conductance was measured, so the two
        /// always belong to the same sample.
        /// </summary>
        private double m_lastTemperatureKelvin;

        /// <summary>
        /// Board calibration value used with the counts when forming the divisor. If it is null,
        /// every channel reports missing board calibration.
        /// </summary>
        private double? m_rSwitch;
        private double? m_cellConstant;
        /// <summary>
        /// These three arrays are indexed by the channel index passed to CalculateConductivity.
        /// Board and factory offsets for the same index are added together and subtracted, after
        /// scaling by 1.0E-6, from the measured conductance.
        /// </summary>
        private double?[] m_board_offset_microSiemens = new double?[3];
        private double?[] m_factory_offset_microSiemens = new double?[3];
        private double?[] m_gain = new double?[3];


        /// <summary>
        /// Beta values parsed from the user and factory calibration messages. Only the one selected
        /// by CumulateEquationParts is copied into m_beta.
        /// </summary>
        private double? m_user_beta;
        private double? m_factory_beta;

        /// <summary>
        /// Percentage corrections parsed from the board (raw value / 1000). CumulateEquationParts
        /// multiplies (100 + factor) / 100 for each one that is present to scale the cell constant.
        /// </summary>
        private double? m_user_factor;
        private double? m_factory_factor;

        /// <summary>
        /// A null Cu value marks a one-point calibration. CumulateEquationParts uses that to choose
        /// between the one-point and two-point branches.
        /// </summary>
        private double? m_user_Co_mSPerCm;
        private double? m_user_Cu_mSPerCm;

        private double? m_factory_Co_mSPerCm;
        private double? m_factory_Cu_mSPerCm;

        /// <summary>
        /// The beta selected by CumulateEquationParts. When it is non-null, CalculateConductivity
        /// applies the logarithmic beta correction. When it is null, it falls back to the
        /// seven-term polynomial.
        /// </summary>
        private double? m_beta;
        private double? m_co_mSPerCm;

        /// <summary>
        /// Polynomial coefficients for the powers 1 to 7 of log10(rho / reference).
        /// ParseCoefficients sets any field that is absent to 0.0, so a missing term simply
        /// contributes nothing.
        /// </summary>
        private double m_coeff_f1;
        private double m_coeff_f2;
        private double m_coeff_f3;
        private double m_coeff_f4;
        private double m_coeff_f5;
        private double m_coeff_f6;
        private double m_coeff_f7;

        /// <summary>
        /// Clamp bounds for the polynomial factor. They start at 0.0, but ParseCoefficients can set
        /// them to null, and a null lower bound makes CalculatePolynomFactor return exactly 1.0.
        /// </summary>
        private double? m_coeff_lower = 0.0;
        private double? m_coeff_upper = 0.0;
        /// <summary>
        /// Created unsignalled. It is Reset before each user-calibration send and Set only by
        /// InitializeUserCalibration, which releases the two-second wait that gates sending the
        /// calibration comment.
        /// </summary>
        private EventWaitHandle m_sentCalibrationInfo;       

        #endregion

        #region Properties
        #region Conductivity
        /// <summary>
        /// Both hold millisiemens values. The measured one is written by SaveConductivity and
        /// cleared on error. The reference one comes from the coefficient message and scales the
        /// logarithm argument; null or 0 falls back to 2.0E-4 S.
        /// </summary>
        private IDoubleProperty m_prop_RhoMilliSiemens;
        private IDoubleProperty m_prop_RhoRefMilliSiemens;
        private IDoubleProperty m_prop_conductivity_milliSiemens;
        #endregion

        #region Calibration
        #region User
        private IStringProperty m_prop_lastCalibration_user;
        private IIntProperty m_prop_isValid_user;
        #endregion

        #region Factory
        private IStringProperty m_prop_lastCalibration_factory;
        private IIntProperty m_prop_isValid_factory;
        #endregion

        /// <summary>
        /// Holds a SEBDevice.LastCondCalibrationType value set by CumulateEquationParts. It reads
        /// Unknown until one of the four user/factory one-point/two-point branches runs.
        /// </summary>
        private IIntProperty m_prop_lastCalibrationType;
        private IStringProperty m_prop_lastCalibrationComment;

        #region OnePoint
        private ICommand m_cmd_bufferFirstCalibrationPoint;
        private ICommand m_cmd_bufferSecondCalibrationPoint;
        /// <summary>
        /// Uses the checkResult type: -1 NotExecutedYet, 0 OK, 1 Warning, 2 Error. Failed commands
        /// write 2 directly, and successful checks write the CheckCellDeviation result cast to int.
        /// </summary>
        private IIntProperty m_prop_calibrationProgress;
        private ICommand m_cmd_resetCalibration;
        private ICommand m_cmd_OnePointFactoryCalibration;
        private ICommand m_cmd_OnePointCalibration;
        #endregion
        #region TwoPoint
        private ICommand m_cmd_TwoPointCalibration;
        /// <summary>
        /// Cell constant multiplied by the cumulated factory and user factors.
        /// CalculateConductivity refuses to compute while this property is null.
        /// </summary>
        private IDoubleProperty m_prop_effectiveCellConstant;
        private IDoubleProperty m_prop_CalibValue1;
        private IDoubleProperty m_prop_CalibValue2;
        #endregion
        #endregion

        #region CellDeviation
        /// <summary>
        /// Groups the cell-deviation value with its four limit and warning properties. The
        /// deviation itself is the default get/set member.
        /// </summary>
        private IStruct m_struct_CellDeviation;
        private IDoubleProperty m_prop_CellDeviation;

        private IIntProperty m_prop_CellDeviationLowerLimit;
        private IIntProperty m_prop_CellDeviationUpperLimit;
        private IIntProperty m_prop_CellDeviationLowerWarning;
        private IIntProperty m_prop_CellDeviationUpperWarning;
        #endregion

        
        #region CalibrationPoints set in sensors
        private IDoubleProperty m_prop_CalibPoint1;
        /// <summary>
        /// Temperature-compensated conductance captured when a point is set, kept in millisiemens.
        /// The two-point command converts it to siemens.
        /// </summary>
        private IDoubleProperty m_prop_CalibPoint1Raw;        
        /// <summary>
        /// Uses the calibrationAvailable type: 0 NotAvailable, 1 Available, 2 Error. The two-point
        /// command only proceeds when both statuses are 1.
        /// </summary>
        private IIntProperty m_prop_CalibPoint1Status;

        private IDoubleProperty m_prop_CalibPoint2;
        private IDoubleProperty m_prop_CalibPoint2Raw;
        private IIntProperty m_prop_CalibPoint2Status;
        #endregion

        #region TemperatureRef & Slope
        /// <summary>
        /// Reference temperature in °C and slope in %/K. Both are writable; setting them sends
        /// scaled integers to the board, and both must be non-null for temperature compensation to
        /// apply.
        /// </summary>
        private IDoubleProperty m_prop_referenceTemperature;
        private IDoubleProperty m_prop_temperatureCompensation;
        #endregion
        #endregion
        public SEBConductivityCalculation(IDDK ddk, IDevice parent, Driver driver,SEBDevice sebDevice)
        {            
            m_ddk = ddk;
            m_dev = parent;
            m_driver = driver;
            m_sebDevice = sebDevice;
            m_unitConv = new UnitConversion();

            #region CommonTypes
            // The types are shared by several properties. typeConc allows negative values down to
            // -100, while typeCond starts at 0, matching the clamp to zero on computed
            // conductivity.
            ITypeDouble typeConc = m_ddk.CreateDouble(-100, 500, 5);
            typeConc.Unit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.SpecificConductance);
            ITypeDouble typeCond = m_ddk.CreateDouble(0, 1000, 3);
            typeCond.Unit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Conductivity);
            ITypeDouble typeTemp = m_ddk.CreateDouble(10, 40, 3);
            typeTemp.Unit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Temperature);
            ITypeDouble tempCompensation = m_ddk.CreateDouble(-1.0, 10.0, 2);
            tempCompensation.Unit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.TemperatureSlope);
            // A slope of 0 is shown as "Off". With zero slope the compensation divisor becomes 1,
            // so the conductance passes through unchanged.
            tempCompensation.AddNamedValue("Off", 0);
            ITypeInt counts24Bit = m_ddk.CreateInt(-1000000, 1000000);

            ITypeInt calibrationStatus = m_ddk.CreateInt(0, 1);
            calibrationStatus.AddNamedValue("NotCalibrated", 0);
            calibrationStatus.AddNamedValue("Calibrated", 1);

            ITypeInt calibrationAvailable = m_ddk.CreateInt(0, 2);
            calibrationAvailable.AddNamedValue("NotAvailable", 0);
            calibrationAvailable.AddNamedValue("Available", 1);
            calibrationAvailable.AddNamedValue("Error", 2);

            // The named values match the progress states written by the calibration commands, with
            // -1 used before any calibration has run.
            ITypeInt checkResult = m_ddk.CreateInt(-1, 2);
            checkResult.AddNamedValue("NotExecutedYet", -1);
            checkResult.AddNamedValue("OK", 0);
            checkResult.AddNamedValue("Warning", 1);
            checkResult.AddNamedValue("Error", 2);

            ITypeInt calibrationType = m_ddk.CreateInt(0, 2);
            ITypeString cellNameType = m_ddk.CreateString(50);

            ITypeString commentType = m_ddk.CreateString(50);
            ITypeDouble calibTempType = m_ddk.CreateDouble(-30.0, 120.0, 2);
            calibTempType.Unit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Temperature);
            ITypeDouble cellConstType = m_ddk.CreateDouble(0.0, 10000.0, 2);
            cellConstType.Unit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.CellConstant);
            #endregion

            #region CalibrationResultProperties
            // The date property reuses the 50-character string type. An unparseable or "*"/"-"
            // date from the board leaves it as an empty string.
            m_prop_lastCalibration_user = parent.CreateProperty("CondCalibLastDate", Resources.hidCondUserLastDate, cellNameType);
            m_prop_lastCalibration_user.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;

            m_prop_isValid_user = parent.CreateProperty("CondCalibStatus", Resources.hidCondUserValid, calibrationStatus);
            m_prop_isValid_user.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            
            m_prop_lastCalibrationComment = parent.CreateProperty("CondCalibComment", Resources.hidCondUserComment, commentType);            
            m_prop_lastCalibrationComment.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            

            m_prop_CalibValue1 = parent.CreateProperty("CondCalibValue1", Resources.hidCondCalibValue1, typeCond);            
            m_prop_CalibValue1.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;

            m_prop_CalibValue2 = parent.CreateProperty("CondCalibValue2", Resources.hidCondCalibValue2, typeCond);            
            m_prop_CalibValue2.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;

            m_prop_lastCalibrationType = parent.CreateProperty("CondCalibType", Resources.hidCondCalibrationType, calibrationType);
            m_prop_lastCalibrationType.AuditLevel = AuditLevel.Method | AuditLevel.ContentChange;

            m_prop_effectiveCellConstant = parent.CreateProperty("CondEffCellConstant", Resources.hidEffectiveCellConstant, cellConstType);            
            m_prop_effectiveCellConstant.AuditLevel = AuditLevel.Method | AuditLevel.ContentChange;

            
            // Creates the cell-deviation struct and its limit properties. It must run here because
            // CumulateEquationParts, Cleanup and CheckCellDeviation use those properties.
            InitLimitationCheck();

            m_prop_RhoRefMilliSiemens = parent.CreateProperty("ReferenceConductance", Resources.hidReferenceRho, typeConc);
            m_prop_RhoRefMilliSiemens.AuditLevel = AuditLevel.Method | AuditLevel.ContentChange;


            m_prop_lastCalibration_factory = parent.CreateProperty("CondFactoryLastDate", Resources.hidCondFactoryLastDate, cellNameType);
            m_prop_lastCalibration_factory.AuditLevel = AuditLevel.Method | AuditLevel.ContentChange;

            m_prop_isValid_factory = parent.CreateProperty("CondFactoryCalibStatus", Resources.hidCondFactoryValid, calibrationStatus);
            m_prop_isValid_factory.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            #endregion


            #region Conductivity
            m_prop_RhoMilliSiemens = parent.CreateProperty("Conductance", Resources.hidMeasuredRho, typeConc);
            m_prop_RhoMilliSiemens.AuditLevel = AuditLevel.Method | AuditLevel.ContentChange;


            m_prop_conductivity_milliSiemens = parent.CreateProperty("CondValue", Resources.hidConductivity, typeCond);
            // Audited at the solution-report level, unlike the other properties.
            m_prop_conductivity_milliSiemens.AuditLevel = AuditLevel.SolutionReport;
            #endregion

            #region Controlcommands
            m_prop_calibrationProgress = parent.CreateProperty("CondCalibrationProgress", Resources.hidCondCalibProgress, checkResult);
            m_prop_calibrationProgress.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            // Starts as NotExecutedYet so no earlier outcome is displayed before the first
            // calibration command.
            m_prop_calibrationProgress.Update(-1);

            #region OnePointUser
            m_cmd_OnePointCalibration = parent.CreateCommand("CondOnePointCalibration", Resources.hidCondOnePointCalibration);
            m_cmd_OnePointCalibration.AddParameter("Conductivity", Resources.hidSetCalibrationCond, typeCond);
            m_cmd_OnePointCalibration.AddParameter("Temperature", Resources.hidSetCalibrationTemp, calibTempType);
            m_cmd_OnePointCalibration.AddParameter("Comment", Resources.hidSetCalibrationComment, commentType);
            m_cmd_OnePointCalibration.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            m_cmd_OnePointCalibration.OnCommand += new CommandEventHandler(OnePointUserCalibration_OnCommand);
            #endregion

            m_cmd_resetCalibration = parent.CreateCommand("CondClearCalibrationPoints", Resources.hidCondResetCalibration);
            m_cmd_resetCalibration.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            m_cmd_resetCalibration.OnCommand += new CommandEventHandler(ResetCalibration_OnCommand);

            #region OnPointFactory
            m_cmd_OnePointFactoryCalibration = parent.CreateCommand("CondOnePointFactoryCalibration", Resources.hidCondOnePointFactoryCalibration);
            m_cmd_OnePointFactoryCalibration.AddParameter("Conductivity", Resources.hidSetCalibrationCond, typeCond);
            m_cmd_OnePointFactoryCalibration.AddParameter("Temperature", Resources.hidSetCalibrationTemp, calibTempType);
            m_cmd_OnePointFactoryCalibration.AuditLevel = AuditLevel.Method | AuditLevel.ContentChange;
            m_cmd_OnePointFactoryCalibration.OnCommand += new CommandEventHandler(OnePointFactoryCalibration_OnCommand);
            #endregion

            #region TwoPointUser
            m_cmd_bufferFirstCalibrationPoint = parent.CreateCommand("CondSetCalibrationPoint1", Resources.hidCondSetCalibrationPoint1);
            m_cmd_bufferFirstCalibrationPoint.AddParameter("Conductivity", Resources.hidConductivity, typeCond);
            m_cmd_bufferFirstCalibrationPoint.AddParameter("Temperature", Resources.hidSetCalibrationTemp, calibTempType);
            m_cmd_bufferFirstCalibrationPoint.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            m_cmd_bufferFirstCalibrationPoint.OnCommand += new CommandEventHandler(SetFirstCalibrationPoint_OnCommand);


            m_prop_CalibPoint1 = parent.CreateProperty("CondCalibrationPoint1", Resources.hidCondCalibPoint1, typeCond);
            m_prop_CalibPoint1.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;

            m_prop_CalibPoint1Status = parent.CreateProperty("CondCalibrationPoint1Status", Resources.hidCondCalibPoint1Status, calibrationAvailable);
            m_prop_CalibPoint1Status.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            // Both point statuses start as NotAvailable, so the two-point command refuses to run
            // until both points have been set since startup or the last reset.
            m_prop_CalibPoint1Status.Update(0);

            m_prop_CalibPoint1Raw = parent.CreateProperty("CondCalibrationPoint1Raw", Resources.hidCondCalibPoint1Raw, typeConc);
            m_prop_CalibPoint1Raw.AuditLevel = AuditLevel.Method | AuditLevel.ContentChange;


            m_cmd_bufferSecondCalibrationPoint = parent.CreateCommand("CondSetCalibrationPoint2", Resources.hidCondSetCalibrationPoint2);
            m_cmd_bufferSecondCalibrationPoint.AddParameter("Conductivity", Resources.hidConductivity, typeCond);
            m_cmd_bufferSecondCalibrationPoint.AddParameter("Temperature", Resources.hidSetCalibrationTemp, calibTempType);
            m_cmd_bufferSecondCalibrationPoint.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            m_cmd_bufferSecondCalibrationPoint.OnCommand += new CommandEventHandler(SetSecondCalibrationPoint_OnCommand);

            m_prop_CalibPoint2 = parent.CreateProperty("CondCalibrationPoint2", Resources.hidCondCalibPoint2, typeCond);
            m_prop_CalibPoint2.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;

            m_prop_CalibPoint2Status = parent.CreateProperty("CondCalibrationPoint2Status", Resources.hidCondCalibPoint2Status, calibrationAvailable);
            m_prop_CalibPoint2Status.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            m_prop_CalibPoint2Status.Update(0);

            m_prop_CalibPoint2Raw = parent.CreateProperty("CondCalibrationPoint2Raw", Resources.hidCondCalibPoint2Raw, typeConc);
            m_prop_CalibPoint2Raw.AuditLevel = AuditLevel.Method | AuditLevel.ContentChange;



            m_cmd_TwoPointCalibration = parent.CreateCommand("CondTwoPointCalibration", Resources.hidCondTwoPointCalibration);
            m_cmd_TwoPointCalibration.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            m_cmd_TwoPointCalibration.AddParameter("Comment", Resources.hidSetCalibrationComment, commentType);
            m_cmd_TwoPointCalibration.OnCommand += new CommandEventHandler(TwoPointUserCalibration_OnCommand);
            #endregion

            

            m_prop_referenceTemperature = parent.CreateProperty("CondReferenceTemp", Resources.hidCondReferenceTemp, typeTemp);
            m_prop_referenceTemperature.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            // Writes go through the OnSetProperty handler, which only forwards the value to the
            // board. The property itself is updated later by InitializeRefTemp when the board
            // reports the value.
            m_prop_referenceTemperature.Writeable = true;
            m_prop_referenceTemperature.OnSetProperty += new SetPropertyEventHandler(OnSetReferenceTemperature);

            m_prop_temperatureCompensation = parent.CreateProperty("CondTempCompensation", Resources.hidCondTempCompensation, tempCompensation);            
            m_prop_temperatureCompensation.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            m_prop_temperatureCompensation.Writeable = true;
            m_prop_temperatureCompensation.OnSetProperty += new SetPropertyEventHandler(OnSetTempCompensation);           
            #endregion

            // used to ensure correct values of sent calibration. (ratio and evaporation)
            m_sentCalibrationInfo = new ManualResetEvent(false);
        }
       
        /// <summary>
        /// new temperature compensation value
        /// </summary>
        private void OnSetTempCompensation(SetPropertyEventArgs e)
        {
            // Sends the slope in hundredths of %/K, the same scale ParseRefTempSlope divides by;
            // for example 2.15 is sent as 215. A null new value is rejected with an
            // ArgumentException.
            SetDoublePropertyEventArgs newTempCompensationSlope = e as SetDoublePropertyEventArgs;
            if (newTempCompensationSlope.NewValue == null)
                throw new ArgumentException(Properties.Resources.ae_internalError_expressionHasUndefinedValue);

            double newValue = (double)newTempCompensationSlope.NewValue;
            m_sebDevice.MainDevice.TaskSend("ScTC", (int)Math.Round(newValue * 100.0));
        }
       
        /// <summary>
        /// reference temperature
        /// </summary>
        private void OnSetReferenceTemperature(SetPropertyEventArgs e)
        {
            // Sends the reference temperature in tenths of a degree, matching ParseRefTemp; for
            // example 25.0 °C goes out as 250.
            SetDoublePropertyEventArgs refTemp= e as SetDoublePropertyEventArgs;
            if (refTemp.NewValue == null)
                throw new ArgumentException(Properties.Resources.ae_internalError_expressionHasUndefinedValue);

            double newValue = (double)refTemp.NewValue;
            m_sebDevice.MainDevice.TaskSend("ScTr", (int)Math.Round(newValue * 10.0));
        }

        /// <summary>
        /// Clears board, factory and user calibration state so that CalculateConductivity reports
        /// missing board calibration and a missing cell constant until new data is initialised. The
        /// coefficients, reference conductance, temperature settings and lower limit properties
        /// keep their values.
        /// </summary>
        public void Cleanup()
        {
            m_gain[0] = null;
            m_gain[1] = null;
            m_gain[2] = null;

            m_board_offset_microSiemens[0] = null;
            m_board_offset_microSiemens[1] = null;
            m_board_offset_microSiemens[2] = null;

            m_factory_offset_microSiemens[0] = null;
            m_factory_offset_microSiemens[1] = null;
            m_factory_offset_microSiemens[2] = null;
            
            m_rSwitch = null;

            m_cellConstant = null;
            m_prop_effectiveCellConstant.Update(null);
            m_prop_CellDeviation.Update(null);

            m_user_beta = null;
            m_factory_beta = null;

            m_user_factor = null;
            m_factory_factor = null;

            m_user_Co_mSPerCm = null;
            m_user_Cu_mSPerCm = null;

            m_factory_Co_mSPerCm = null;
            m_factory_Cu_mSPerCm = null;

            m_beta = null;
            m_co_mSPerCm = null;

            m_prop_CellDeviationUpperWarning.Update(null);
            m_prop_CellDeviationUpperLimit.Update(null);
            
        }

        internal void InitializeCellConstant(double? cellconstant)
        {
            // Recomputes the effective cell constant at once, so a new cell constant takes effect
            // with the factors already received.
            m_cellConstant = cellconstant;
            string cellConstUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.CellConstant);

            m_dev.AuditMessage(AuditLevel.Method, SEBDevice.GetPropertyMessage("Conductivity CellConstant", m_cellConstant, cellConstUnit));

            CumulateEquationParts();
        }

        internal void InitializeBoardCalibration(double? gain0, double? gain1, double? gain2, double? offset0, double? offset1, double? offset2, double? RSwitch)
        {
            // The board values are stored without calling CumulateEquationParts, because
            // CalculateConductivity reads them directly for each sample.
            m_gain[0] = gain0;
            m_gain[1] = gain1;
            m_gain[2] = gain2;

            m_board_offset_microSiemens[0] = offset0;
            m_board_offset_microSiemens[1] = offset1;
            m_board_offset_microSiemens[2] = offset2;

            m_rSwitch = RSwitch;

            string resUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Resistance);
            string resistanceUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.ResistanceAlt);

            string message = Resources.OutputCondBoardCalibration;
            message = string.Format(message, m_gain[0]
                 , m_gain[1]
                 , m_gain[2]
                 , m_board_offset_microSiemens[0]
                 , resistanceUnit
                 , m_board_offset_microSiemens[1]
                 , resistanceUnit
                 , m_board_offset_microSiemens[2]
                 , resistanceUnit
                 , m_rSwitch
                 , resUnit);
            m_dev.AuditMessage(AuditLevel.Method, message);
        }

        internal void InitializeRefTemp(string message)
        {
            // A null parse result clears the property, which disables temperature compensation in
            // CalculateTemperatureCompensatedRho.
            double? refTemp;
            ParseRefTemp(message, out refTemp);
            m_prop_referenceTemperature.Update(refTemp);
        }
        internal void InitializeRefTempSlope(string message)
        {
            double? slope;
            ParseRefTempSlope(message, out slope);
            m_prop_temperatureCompensation.Update(slope);
        }

        /// <summary>
        /// The out parameters write straight into the factory fields, so every field the message
        /// lacks becomes null, including offsets that were known before.
        /// </summary>
        internal void InitializeFactoryCalibration(string message)
        {

            string date;
            int? valid;
            ParseFactoryCalibration(message
                , out m_factory_factor
                , out m_factory_beta
                , out m_factory_offset_microSiemens[0]
                , out m_factory_offset_microSiemens[1]
                , out m_factory_offset_microSiemens[2]
                , out m_factory_Cu_mSPerCm
                , out m_factory_Co_mSPerCm
                , out date
                , out valid);
            // The valid flag drives the Calibrated property and, through CumulateEquationParts,
            // the fallback to factory values when no valid user calibration exists.
            m_prop_lastCalibration_factory.Update(date);
            m_prop_isValid_factory.Update(valid);
            string factoryUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.RSD);
            string offsetUnit =  m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.ResistanceAlt);
            string cellConstUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Conductivity);

            string auditMessage = Resources.OutputCondFactoryCalibration;
            auditMessage = string.Format(auditMessage, m_factory_factor,
                factoryUnit,
                m_factory_beta, 
                m_factory_offset_microSiemens[0], offsetUnit,
                m_factory_offset_microSiemens[1], offsetUnit,
                m_factory_offset_microSiemens[2], offsetUnit,
                m_factory_Cu_mSPerCm,cellConstUnit,
                m_factory_Co_mSPerCm, cellConstUnit);

            m_dev.AuditMessage(AuditLevel.Method, auditMessage);

            // Cumulation runs after the factory fields change, so the effective cell constant,
            // beta and calibration type reflect the new data.
            CumulateEquationParts();
        }

        internal void InitializeUserCalibration(string message)
        {
            string date;
            int? valid;
            // The field order is factor, beta, Cu, Co, date, valid. It mirrors the "CcSu" strings
            // that the one-point and two-point commands send.
            ParseUserCalibration(message
                , out m_user_factor
                , out m_user_beta
                , out m_user_Cu_mSPerCm
                , out m_user_Co_mSPerCm
                , out date
                , out valid);
            m_prop_lastCalibration_user.Update(date);
            // The user valid flag must be updated before CumulateEquationParts runs, because
            // cumulation reads it to decide whether the user or factory values apply.
            m_prop_isValid_user.Update(valid);

            string factoryUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.RSD);
            string cellConstUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Conductivity);
            string offsetUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.ResistanceAlt);

            string auditMessage = Resources.OutputCondUserCalibration;
            auditMessage = string.Format(auditMessage, m_user_factor,
                factoryUnit,
                m_user_beta,
                string.Empty,
                m_user_Cu_mSPerCm, cellConstUnit,
                m_user_Co_mSPerCm, cellConstUnit);

            m_dev.AuditMessage(AuditLevel.Method, auditMessage);
            CumulateEquationParts();

            // set checker to true
            m_sentCalibrationInfo.Set();
        }

        internal void InitializeUserCalibrationComment(string comment)
        {
            // The comment is audited as received, including any quotes. The stored property has
            // leading and trailing double quotes trimmed, matching the quoted form the calibration
            // commands send with "CcSc".
            if (comment == null ) comment = string.Empty;

            string auditMessage = Resources.PropertyValue;
             auditMessage = string.Format(auditMessage, "CondCalibComment", comment , string.Empty);
            m_dev.AuditMessage(AuditLevel.Method, auditMessage);
            m_prop_lastCalibrationComment.Update(comment.Trim(new char[] { '"' }));
        }

        internal void InitializeCoefficients(string message)
        {
            double? floor1;
            floor1 = null;
            // floor1 receives the reference conductance in millisiemens. The clamp bounds and
            // polynomial coefficients write directly into the fields used by
            // CalculatePolynomFactor.
            ParseCoefficients(message, out m_coeff_lower, out m_coeff_upper, out floor1, out m_coeff_f1, out m_coeff_f2, out m_coeff_f3, out m_coeff_f4, out m_coeff_f5, out m_coeff_f6, out m_coeff_f7);
            string message2 = Resources.OutputCondCoefficients;
            // Storing the reference changes the logarithm base in both correction paths. A value
            // of 0.2 mS gives 2.0E-4 S, the same as the default used when it is null or 0.
            m_prop_RhoRefMilliSiemens.Update(floor1);
            message = string.Format(message2, m_coeff_lower, m_coeff_upper, m_coeff_f1, m_coeff_f2, m_coeff_f3, m_coeff_f4, m_coeff_f5, m_coeff_f6, m_coeff_f7);
            m_dev.AuditMessage(AuditLevel.Method, message);
        }

        #region Limitations
        internal void InitializeLowerLimits(string message)
        {
            int? warning;
            int? limit;
            // The message carries the warning first and the limit second. A field that fails to
            // parse leaves the matching property unchanged instead of clearing it.
            ParseLimitation(message, out warning, out limit);

            if (warning.HasValue)
                m_prop_CellDeviationLowerWarning.Update(warning);

            if (limit.HasValue)
                m_prop_CellDeviationLowerLimit.Update(limit);
        }

        /// <summary>
        /// Same two-field layout as the lower limits, applied to the upper warning and limit
        /// properties.
        /// </summary>
        internal void InitializeUpperLimits(string message)
        {
            int? warning;
            int? limit;
            ParseLimitation(message, out warning, out limit);

            if (warning.HasValue)
                m_prop_CellDeviationUpperWarning.Update(warning);

            if (limit.HasValue)
                m_prop_CellDeviationUpperLimit.Update(limit);
        }
        #endregion

        /// <summary>
        /// Returns conductivity in siemens, or null with error set when the board, calibration,
        /// cell constant or index is missing. Rho_Siemens receives the offset-corrected conductance
        /// before temperature compensation, and the caller stores it through SaveConductivity. The
        /// warning is set only when the polynomial fallback becomes linear.
        /// </summary>
        internal double? CalculateConductivity(int counts, int index, double temperatureKelvin, out double Rho_Siemens, out string error, out string warning)
        {
            error = m_sebDevice.CheckBoardAvailable();
            warning = string.Empty;
            double? conductivitySiemens = null;
            Rho_Siemens = 0.0;

            if (string.IsNullOrEmpty(error))
            {
                // The index selects one of the three gain/offset sets. An index of 3 or more
                // yields ErrorCondIndexOutOfRange.
                if (index < m_gain.Length && index < m_board_offset_microSiemens.Length && index < m_factory_offset_microSiemens.Length)
                {
                    if (m_gain[index] == null || m_board_offset_microSiemens[index] == null 
                         || m_rSwitch == null)
                    {
                        error = Resources.ErrorCondMissingBoardCalibration;
                    }
                    else if (m_factory_offset_microSiemens[index] == null)
                    {
                        error = Resources.ErrorCondMissingFactoryCalibration;
                    }
                    else
                    {
                        // The effective cell constant is only set when a cell constant is known,
                        // so this check catches a missing cell constant even after calibration
                        // data has arrived.
                        if (m_prop_effectiveCellConstant.Value == null)
                        {
                            error = Resources.ErrorCondMissingCellConstant;
                        }
                        else
                        {
                            // Board and factory offsets for the channel are added. For example,
                            // 1.5 plus 0.5 gives 2.0, which becomes 2.0E-6 S subtracted below.
                            double boardOffset = m_board_offset_microSiemens[index].Value + m_factory_offset_microSiemens[index].Value;

                            // The counts are divided by a value that shrinks as the counts grow.
                            // For example, with gain 1.0, counts 1000 and rSwitch 2.0, the divisor
                            // is the gain term minus 2000.
                            double Rrs = 0x200000 * (m_gain[index].Value) - counts * m_rSwitch.Value;

                            Rho_Siemens = counts / Rrs;

                            Rho_Siemens = Rho_Siemens - (boardOffset * 1.0E-6);
                            //calculate for temperature
                            double Rho_Temperature = CalculateTemperatureCompensatedRho(Rho_Siemens, temperatureKelvin, m_prop_referenceTemperature.Value, out error);

                            double factor = 2.0E-4;

                            // The reference in millisiemens is converted to siemens so it can
                            // divide the siemens conductance. Null or 0 keeps the 2.0E-4 S
                            // default.
                            if (m_prop_RhoRefMilliSiemens.Value != null && m_prop_RhoRefMilliSiemens.Value != 0.0) factor = m_prop_RhoRefMilliSiemens.Value.Value *  1.0E-3;

                            // Beta path: conductivity = k·ρ / (1 + β·log10(ρ / ref)). For example,
                            // with ρ = 2.0E-3, ref = 2.0E-4 and β = 0.1, the log is 1, the
                            // denominator 1.1, and the result k·ρ / 1.1.
                            if (m_beta != null)
                            {

                                double cellConstant = m_prop_effectiveCellConstant.Value.Value;
                                double RCk = cellConstant * Rho_Temperature;
                                double logarithmValue = Math.Log10(Rho_Temperature / factor);
                                // Because m_beta is nullable, the denominator and the result are
                                // nullable too, and the division stays lifted.
                                double? denominator = 1 + m_beta * logarithmValue;
                                conductivitySiemens = RCk / denominator;
                            }
                            else
                            {
                                // Polynomial path, used when no beta is selected, which
                                // CumulateEquationParts arranges for any one-point calibration.
                                double interimresult = CalculatePolynomFactor(Rho_Temperature);

                                // A NaN factor (for example, from the log of zero conductance) or
                                // a zero factor falls back to the plain product k·ρ and reports
                                // the linear-compensation warning instead of dividing.
                                if (double.IsNaN(interimresult) || interimresult == 0)
                                {
                                    warning = Resources.WarningLinearCompensation;
                                    conductivitySiemens = m_prop_effectiveCellConstant.Value.Value * Rho_Temperature;
                                }
                                else
                                {
                                     double cellConstant = m_prop_effectiveCellConstant.Value.Value;
                                     conductivitySiemens = (cellConstant * Rho_Temperature) / interimresult;
                                }
                            }
                            // Negative results are clamped to 0. A lifted comparison with null is
                            // false, so a null result stays null.
                            if (conductivitySiemens < 0.0 && conductivitySiemens != null) conductivitySiemens = 0.0;
                        }
                    }
                }
                else
                {
                    error = Resources.ErrorCondIndexOutOfRange;
                }
            }
            return conductivitySiemens;
        }

        /// <summary>
        /// Divides the conductance by 1 + slope/100 · (T − Tref), with the slope in %/K and Tref
        /// converted from °C to K. If the slope or reference is null, the input is returned
        /// unchanged and message carries ErrorCondMissingTemperatureCalibration.
        /// </summary>
        private double CalculateTemperatureCompensatedRho(double Rho_Siemens, double currentTemperatureKelvin, double? referenceTemperatureCelsius, out string message)
        {
            double returnvalue = Rho_Siemens;
            message = string.Empty;
            if (m_prop_temperatureCompensation.Value == null  || referenceTemperatureCelsius == null)
            {
                message = Resources.ErrorCondMissingTemperatureCalibration;
            }
            else
            {
                double refTempKel = referenceTemperatureCelsius.Value + 273.15;

                double tempResult = currentTemperatureKelvin - refTempKel;
                // Example: slope 2.0, reference 25 °C (298.15 K), current 303.15 K gives 1 +
                // 0.02·5 = 1.1, so 1.1E-3 S becomes 1.0E-3 S.
                returnvalue = Rho_Siemens /(1.0 + ((m_prop_temperatureCompensation.Value.Value / 100)) * tempResult);
                // A negative result, possible when the divisor turns negative far below the
                // reference temperature, is clamped to 0. Callers treat 0 as an invalid
                // calibration point.
                if (returnvalue < 0.0) returnvalue = 0.0;
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns 1 + Σ fᵢ·xⁱ for i = 1..7 with x = log10(ρ / ref), clamped to the parsed bounds.
        /// For example, x = 1, f1 = 0.05 and the other terms 0 gives 1.05, which stays unchanged
        /// within bounds 0.5 to 2.0.
        /// </summary>
        private double CalculatePolynomFactor(double RhoSiemensTempCompensated)
        {
            double refmS = 2.0E-4;
            if (m_prop_RhoRefMilliSiemens.Value == null || m_prop_RhoRefMilliSiemens.Value == 0.0)
            { refmS = 2.0E-4; }
            else
                refmS = m_prop_RhoRefMilliSiemens.Value.Value * 1.0E-3;

            // ρ of zero makes the logarithm negative infinity, and the powers can then produce
            // NaN. Callers check for NaN explicitly.
            double interimresult =  m_coeff_f7 * Math.Pow(Math.Log10(RhoSiemensTempCompensated / refmS), 7.0);
                         interimresult += m_coeff_f6 * Math.Pow(Math.Log10(RhoSiemensTempCompensated / refmS), 6.0);
                         interimresult += m_coeff_f5 * Math.Pow(Math.Log10(RhoSiemensTempCompensated / refmS), 5.0);
                         interimresult += m_coeff_f4 * Math.Pow(Math.Log10(RhoSiemensTempCompensated / refmS), 4.0);
                         interimresult += m_coeff_f3 * Math.Pow(Math.Log10(RhoSiemensTempCompensated / refmS), 3.0);
                         interimresult += m_coeff_f2 * Math.Pow(Math.Log10(RhoSiemensTempCompensated / refmS), 2.0);
                         interimresult += m_coeff_f1 * Math.Pow(Math.Log10(RhoSiemensTempCompensated / refmS), 1.0);
            interimresult = interimresult + 1;

            // Clamping happens after the 1 is added, so the bounds apply to the whole factor, not
            // just the polynomial sum.
            if (m_coeff_lower != null)
                if (interimresult < m_coeff_lower.Value) interimresult = m_coeff_lower.Value;

            if (m_coeff_upper != null)
                if (interimresult > m_coeff_upper.Value) interimresult = m_coeff_upper.Value;

            // A null lower bound overrides everything computed above and forces a neutral factor
            // of 1.0, so the conductivity becomes linear in ρ.
            if (m_coeff_lower == null) interimresult = 1.0;

            return interimresult;
        }

        public string LastError
        { get { return m_lastError; } }

        public string LastWarning
        { get { return m_lastWarning; } }

        /// <summary>
        /// Converts siemens to millisiemens for display. A NaN conductivity is stored as 0.0 rather
        /// than propagated. Clearing m_lastError here re-enables the calibration commands.
        /// </summary>
        internal void SaveConductivity(double rho, double conductivitySiemens, double temperatureKelvin)
        {
            m_prop_RhoMilliSiemens.Update(rho / 1.0E-3);

            if (!double.IsNaN(conductivitySiemens))
                m_prop_conductivity_milliSiemens.Update(conductivitySiemens / 1.0E-3);
            else
                m_prop_conductivity_milliSiemens.Update(0.0);

            m_lastError = string.Empty;
            // Remembering the temperature of this same reading lets the calibration commands
            // compensate the stored conductance correctly.
            m_lastTemperatureKelvin = temperatureKelvin;
        }

        internal double? TemperatureSlope
        {
            get { return m_prop_temperatureCompensation.Value; }
        }

        /// <summary>
        /// True only when the factory valid flag is present and positive; a null flag counts as not
        /// calibrated.
        /// </summary>
        internal bool Calibrated
        {
            get { return m_prop_isValid_factory.Value == null ? false : m_prop_isValid_factory.Value.Value > 0; }
        }

        internal void SaveErrorMessage(string error)
        {
            // An empty error is still stored, but it leaves the displayed values untouched; only a
            // real error clears them.
            m_lastError = error;
            // reset only if error occured
            if (!string.IsNullOrEmpty(error))
            {
                m_prop_RhoMilliSiemens.Update(null);
                m_prop_conductivity_milliSiemens.Update(null);
            }
        }

        internal void SaveWarningMessage(string warning)
        {
            m_lastWarning = warning;
        }

        #region Commands
        #region Reset
        /// <summary>
        /// Clears the buffered two-point data; the event args carry nothing this reset needs.
        /// </summary>
        private void ResetCalibration_OnCommand(CommandEventArgs args)
        {
            var command = m_cmd_resetCalibration;
            command = args.Command;

            ResetCalibration();
        }

        /// <summary>
        /// Point conductivities and raw values become null, both statuses return to NotAvailable,
        /// and progress returns to NotExecutedYet, so a two-point calibration needs two fresh
        /// points.
        /// </summary>
        internal void ResetCalibration()
        {
            m_prop_CalibPoint1.Update(null);
            m_prop_CalibPoint2.Update(null);

            m_prop_CalibPoint1Raw.Update(null);
            m_prop_CalibPoint2Raw.Update(null);

            m_prop_CalibPoint1Status.Update(0);
            m_prop_CalibPoint2Status.Update(0);
            m_prop_calibrationProgress.Update(-1);
        }
        #endregion

        #region TwoPointInfo
        /// <summary>
        /// Buffers the first two-point reference. It pairs the entered conductivity and temperature
        /// with the last measured conductance compensated to that temperature, and sets the point
        /// status to Available (1) or Error (2).
        /// </summary>
        private void SetFirstCalibrationPoint_OnCommand(CommandEventArgs args)
        {
            var command = m_cmd_bufferFirstCalibrationPoint;
            command = args.Command;

            // A pending measurement error makes the stored reading unusable, so the point is
            // rejected with both messages audited.
            if (string.IsNullOrEmpty(m_lastError))
            {
                IDoubleParameterValue cond = args.ParameterValue(args.Command.FindParameter("Conductivity")) as IDoubleParameterValue;
                IDoubleParameterValue temp = args.ParameterValue(args.Command.FindParameter("Temperature")) as IDoubleParameterValue;

                if (cond != null  && temp != null && cond.Value != null && temp.Value !=null)
                {
                    double conductivity = cond.Value.Value;
                    // A null, zero or NaN measured value means no usable reading was stored by
                    // SaveConductivity.
                    if (m_prop_RhoMilliSiemens.Value == null  || m_prop_RhoMilliSiemens.Value == 0.0 || double.IsNaN(m_prop_RhoMilliSiemens.Value.Value))
                    {
                        m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorInvalidCalibrationPoint);
                        m_prop_CalibPoint1Status.Update(2);
                        return;
                    }

                    if (m_cellConstant == null)
                    {
                        m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorCondMissingCellConstant);
                        m_prop_CalibPoint1Status.Update(2);
                        return;
                    }

                    string error =string.Empty;
                    // RhoMeasured is in siemens and is only used for the audit text. RhoTKelvin
                    // keeps the millisiemens value, so the stored raw point stays in millisiemens.
                    double RhoMeasured = m_prop_RhoMilliSiemens.Value.Value * 1.0E-3;
                    double RhoTKelvin = m_prop_RhoMilliSiemens.Value.Value;

                    // Compensates from the last measurement temperature to the temperature the
                    // user entered for the reference solution.
                    double RhoS = CalculateTemperatureCompensatedRho(RhoTKelvin,m_lastTemperatureKelvin, temp.Value, out error);

                    if (!string.IsNullOrEmpty(error))
                    {
                        m_dev.AuditMessage(AuditLevel.Error,error);
                        m_prop_CalibPoint1Status.Update(2);
                        return;
                    }

                    // Zero compensated conductance would later make the two-point logarithms and
                    // ratios unusable. This failure is written to the overall progress rather than
                    // to the point status.
                    if (RhoS == 0)
                    {
                        m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorInvalidCalibrationPoint);
                        m_prop_calibrationProgress.Update(2);
                        return;
                    }
                   
                    #region Audit info
                    error = Resources.InfoCondSetCalibrationPoint;
                    error = string.Format(error, conductivity, temp.Value, RhoMeasured    /1.0E-3,  m_lastTemperatureKelvin - 273.15);

                    m_dev.AuditMessage(AuditLevel.DirectUserAction | AuditLevel.Method, error);
                    #endregion

                    // The conductivity and raw value are stored first and the status set to
                    // Available last, because the two-point command checks only the statuses.
                    m_prop_CalibPoint1.Update(conductivity);
                    m_prop_CalibPoint1Raw.Update(RhoS);
                    m_prop_CalibPoint1Status.Update(1);
                    return;
                }
                m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorCondSetCalibrationPoint);
                m_prop_CalibPoint1Status.Update(2);
            }
            else
            {
                m_dev.AuditMessage(AuditLevel.Error, m_lastError);
                m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorInvalidCalibrationPoint);
                m_prop_CalibPoint1Status.Update(2);
            }
        }

        /// <summary>
        /// Same steps as the first point, applied to the second point's properties.
        /// </summary>
        private void SetSecondCalibrationPoint_OnCommand(CommandEventArgs args)
        {
            var command = m_cmd_bufferSecondCalibrationPoint;
            command = args.Command;

            if (string.IsNullOrEmpty(m_lastError))
            {
                IDoubleParameterValue cond = args.ParameterValue(args.Command.FindParameter("Conductivity")) as IDoubleParameterValue;
                IDoubleParameterValue temp = args.ParameterValue(args.Command.FindParameter("Temperature")) as IDoubleParameterValue;

                if (cond != null && temp != null && cond.Value != null && temp.Value != null)
                {
                    double conductivity = cond.Value.Value;
                    if (m_prop_RhoMilliSiemens.Value == null || m_prop_RhoMilliSiemens.Value == 0.0 || double.IsNaN(m_prop_RhoMilliSiemens.Value.Value))
                    {
                        m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorInvalidCalibrationPoint);
                        m_prop_CalibPoint2Status.Update(2);
                        return;
                    }

                    if (m_cellConstant == null)
                    {
                        m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorCondMissingCellConstant);
                        m_prop_CalibPoint2Status.Update(2);
                        return;
                    }

                    string error = string.Empty;
                    double RhoMeasured = m_prop_RhoMilliSiemens.Value.Value * 1.0E-3; 
                    double RhoTKelvin = m_prop_RhoMilliSiemens.Value.Value;

                    double RhoS = CalculateTemperatureCompensatedRho(RhoTKelvin,m_lastTemperatureKelvin, temp.Value, out error);
                   if (!string.IsNullOrEmpty(error))
                    {
                        m_dev.AuditMessage(AuditLevel.Error, error);
                        m_prop_CalibPoint2Status.Update(2);
                        return;
                    }
                   if (RhoS == 0)
                   {
                       m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorInvalidCalibrationPoint);
                       m_prop_calibrationProgress.Update(2);
                       return;
                   }                 

                    #region Audit info
                    error = Resources.InfoCondSetCalibrationPoint;
                    error = string.Format(error, conductivity, temp.Value, RhoMeasured/1.0E-3 , m_lastTemperatureKelvin - 273.15);

                    m_dev.AuditMessage(AuditLevel.DirectUserAction | AuditLevel.Method, error);
                    #endregion

                    m_prop_CalibPoint2.Update(conductivity);
                    m_prop_CalibPoint2Raw.Update(RhoS);
                    m_prop_CalibPoint2Status.Update(1);
                    return;
                }
                m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorCondSetCalibrationPoint);
                m_prop_CalibPoint2Status.Update(2);
            }
            else
            {
                m_dev.AuditMessage(AuditLevel.Error, m_lastError);
                m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorInvalidCalibrationPoint);
                m_prop_CalibPoint2Status.Update(2);
            }
        }

        /// <summary>
        /// An absent comment parameter becomes an empty string before the shared one-point routine
        /// runs in user mode.
        /// </summary>
        private void OnePointUserCalibration_OnCommand(CommandEventArgs args)
        {
            var command = m_cmd_OnePointCalibration;
            command = args.Command;
            IStringParameterValue comment = args.ParameterValue(args.Command.FindParameter("Comment")) as IStringParameterValue;

            string commentString = string.Empty;
            if (comment != null)
                commentString = comment.Value;

            OnePointCalibration(args, true, commentString);
        }
        
        /// <summary>
        /// Factory mode takes no comment and sends its result with "CcSf" instead of "CcSu".
        /// </summary>
        private void OnePointFactoryCalibration_OnCommand(CommandEventArgs args)
        {
            var command = m_cmd_OnePointFactoryCalibration;
            command = args.Command;

            OnePointCalibration(args, false, string.Empty);
        }
        #endregion



        /// <summary>
        /// Solves for beta and a user factor from two buffered points. It checks the cell
        /// deviation, sends the result with "CcSu", and then, once the user calibration reply
        /// arrives, sends the comment. On every outcome the raw values and point statuses are
        /// cleared at the end.
        /// </summary>
        private void TwoPointUserCalibration_OnCommand(CommandEventArgs args)
        {
            var command = m_cmd_TwoPointCalibration;
            command = args.Command;
            string board_available = m_sebDevice.CheckBoardAvailable();

            if (!string.IsNullOrEmpty(board_available))
            {
                m_dev.AuditMessage(AuditLevel.Error,board_available);
                m_prop_calibrationProgress.Update(2);
            }
            else if (!m_sebDevice.CondSensorAvailable())
            {
                m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorCondSensorNotAvailable);
                m_prop_calibrationProgress.Update(2);
            }
            else if (m_prop_CalibPoint1Status.Value  != 1 || m_prop_CalibPoint2Status.Value != 1 )
            {
                m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorCondMissingCalibrationPoints);
                m_prop_calibrationProgress.Update(2);
            }
            else if (m_cellConstant == null)
            {
                m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorCondMissingCellConstant);
                m_prop_calibrationProgress.Update(2);
            }
            else
            {
                // The entered conductivities and stored raw values are scaled by 1.0E-3, which
                // puts the raw values in siemens to match the reference used below.
                double[] conductivityValues = new double[2]{m_prop_CalibPoint1.Value.Value  * 1.0E-3,
                  m_prop_CalibPoint2.Value.Value  * 1.0E-3 };
                     double[] conductivityRaw = new double[2] { m_prop_CalibPoint1Raw.Value.Value  * 1.0E-3,
                  m_prop_CalibPoint2Raw.Value.Value  * 1.0E-3 };
                     

                // low and high index the smaller and larger reference, so later formulas do not
                // depend on the order in which the points were set.
                int low = 0;
                int high = 1;
                if (conductivityValues[0] > conductivityValues[1])
                {
                    high = 0;
                    low = 1;
                }

                // The larger reference must be at least twice the smaller. For example, 1.0 and
                // 1.5 are rejected, while 1.0 and 2.0 pass because 2.0 < 2.0 is false.
                if (conductivityValues[high] < conductivityValues[low] * 2.0)
                {
                    m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorConductivityCalibrationNeedsFactor2);
                    m_prop_calibrationProgress.Update(2);
                }
                else
                {
                    string message = Resources.InfoCondTwoPointCalibration;
                    message = string.Format(message, m_prop_CalibPoint1.Value, m_prop_CalibPoint1Raw.Value,
                                                      m_prop_CalibPoint2.Value, m_prop_CalibPoint2Raw.Value);
                    m_dev.AuditMessage(AuditLevel.DirectUserAction | AuditLevel.Method, message);

                    double referenceMillS = 2.0E-4;
                    if ( m_prop_RhoRefMilliSiemens.Value  != null && m_prop_RhoRefMilliSiemens.Value != 0.0)
                        referenceMillS =  m_prop_RhoRefMilliSiemens.Value.Value * 1.0E-3;
                    // c0 / c1 is the beta for which both points give the same cell constant under
                    // c = k·ρ / (1 + β·log10(ρ / ref)). Equal log terms make c1 zero.
                    double c0 = conductivityValues[high] * conductivityRaw[low] - conductivityValues[low] * conductivityRaw[high];
                    double c1 = conductivityValues[low] * Math.Log10(conductivityRaw[low] / referenceMillS)  * conductivityRaw[high]
                              - conductivityValues[high] * Math.Log10(conductivityRaw[high] / referenceMillS) * conductivityRaw[low];

                    double beta = c0 / c1;

                    double calibFactorOld = 0.0;

                    if (m_factory_factor != null) calibFactorOld = m_factory_factor.Value;
                    // Computes the factor that the high point needs on top of the existing factory
                    // factor. Dividing by (100 + old)/100 removes the factory part, so the factor
                    // is expressed relative to it.
                    double calibFactorNew = 100 * conductivityValues[high] / conductivityRaw[high] / (100 + calibFactorOld);

                    // Dividing by the nominal cell constant leaves only the relative correction.
                    calibFactorNew = calibFactorNew / m_cellConstant.Value;

                    // Multiplying by the beta denominator undoes the beta correction at the high
                    // point.
                    calibFactorNew = calibFactorNew * (1 + beta * Math.Log10(conductivityRaw[high] / referenceMillS));
                    // Converts the ratio to a percentage, for example 1.012 becomes 1.2, the same
                    // form as m_user_factor.
                    calibFactorNew = (calibFactorNew - 1.0) * 100.0;
                            
                    // The combined factory and new user factor. For example, factory 2 and user
                    // 1.2 give 1.02 · 1.012 ≈ 1.032, which is checked as a deviation of about
                    // 103.2.
                    double calibAmount =  (100.0 + calibFactorOld) / 100.0;
                    calibAmount *= (100.0 + calibFactorNew) / 100;

                    SEBDevice.CheckState check = CheckCellDeviation(calibAmount * 100.0);

                    // Progress shows the deviation check result even when the beta range check
                    // below stops the send.
                    m_prop_calibrationProgress.Update((int)check);

                    // A beta outside −1..1 is only audited; nothing is sent to the board.
                    if (beta < -1.0 || beta > 1.0)
                    {
                        message = Resources.ErrorBetaOutsideRange;
                        message = string.Format(message, beta, -1, 1);
                        m_dev.AuditMessage(AuditLevel.Error, message);
                    }
                    else if (check != SEBDevice.CheckState.Error)
                    {
                        // The references are sent as integers after dividing by 1.0E-6. Because
                        // they were scaled by 1.0E-3, an entered 1.413 becomes 1413, which
                        // ParseUserCalibration divides back by 1000.
                        int eotoError = (int)Math.Round(conductivityValues[high] / 1.0E-6);
                        int evaporationAir = (int)Math.Round(conductivityValues[low] / 1.0E-6);

                        IStringParameterValue comment = args.ParameterValue(args.Command.FindParameter("Comment")) as IStringParameterValue;

                        string commentString = string.Empty;
                        if (comment != null)
                            commentString = comment.Value;

                        // The event is reset before sending, so only a user calibration reply that
                        // arrives after this send can release the wait.
                        m_sentCalibrationInfo.Reset();

                        message = "{0},{1},{2},{3}";
                        // Field order factor, beta, low, high matches ParseUserCalibration's
                        // factor, beta, Cu, Co, with the factor sent ×1000 and beta ×1000000.
                        message = string.Format(message, Math.Round(calibFactorNew * 1000.0), Math.Round(beta * 1000000.0), evaporationAir, eotoError);
                        m_driver.Main.TaskSend("CcSu", message);   
                        // This blocks the command handler for up to two seconds. If
                        // InitializeUserCalibration does not run in that time, the comment is
                        // silently not sent.
                        if (m_sentCalibrationInfo.WaitOne(2000)) // 2s wait
                        {
                            // Embedded double quotes are removed and the comment is wrapped in
                            // quotes, matching the quote trimming in
                            // InitializeUserCalibrationComment.
                            message = string.Format("\"{0}\"", (commentString ?? string.Empty).Replace("\"", string.Empty));
                            m_driver.Main.TaskSend("CcSc", message);
                        }
                        
                    }
                }


            }

             
            // The raw values and statuses are cleared after every attempt, so a retry needs both
            // points set again. The entered point conductivities remain displayed.
            m_prop_CalibPoint1Raw.Update(null);
            m_prop_CalibPoint2Raw.Update(null);
            m_prop_CalibPoint1Status.Update(0);
            m_prop_CalibPoint2Status.Update(0);
        }
        #endregion      

        /// <summary>
        /// Shared by the user and factory one-point commands. It uses the last stored reading,
        /// compensated to the entered temperature, and derives a percentage factor that makes the
        /// polynomial-corrected conductivity match the entered value. It then checks the deviation
        /// and sends the factor with "CcSu" (user) or "CcSf" (factory).
        /// </summary>
        internal void OnePointCalibration(CommandEventArgs args,bool isUser, string comment)
        {
            string board_available = m_sebDevice.CheckBoardAvailable();

            if (!string.IsNullOrEmpty(board_available))
            {
                m_dev.AuditMessage(AuditLevel.Error,board_available);
                m_prop_calibrationProgress.Update(2);
            }
            else if (!m_sebDevice.CondSensorAvailable())
            {
                m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorCondSensorNotAvailable);
                m_prop_calibrationProgress.Update(2);
            }
            else
            {
                // A pending measurement error means the stored reading cannot serve as the
                // calibration reading.
                if (string.IsNullOrEmpty(m_lastError))
                {
                    IDoubleParameterValue cond = args.ParameterValue(args.Command.FindParameter("Conductivity")) as IDoubleParameterValue;
                    IDoubleParameterValue temp = args.ParameterValue(args.Command.FindParameter("Temperature")) as IDoubleParameterValue;

                    if (cond != null  && temp != null && cond.Value != null && temp.Value != null)
                    {
                        double conductivity = cond.Value.Value;
                        if (m_prop_RhoMilliSiemens.Value == null  || m_prop_RhoMilliSiemens.Value == 0.0 || double.IsNaN(m_prop_RhoMilliSiemens.Value.Value))
                        {
                            m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorInvalidCalibrationPoint);
                            m_prop_calibrationProgress.Update(2);
                            return;
                        }

                        if (m_cellConstant == null)
                        {
                            m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorCondMissingCellConstant);
                            m_prop_calibrationProgress.Update(2);
                            return;
                        }

                        // Both values are scaled by 1.0E-3, so the entered reference and the
                        // measured conductance share the same base before their ratio is taken.
                        double cond_mSPerCm = conductivity * 1.0E-3;
                        double RrsMagerKelvinmS = m_prop_RhoMilliSiemens.Value.Value * 1.0E-3;
                        string error;

                        // The polynomial factor is taken at the compensated conductance. It is
                        // evaluated before the error check but used only after the error, NaN and
                        // zero tests below pass.
                        double RrsMagerStandardmS = CalculateTemperatureCompensatedRho(RrsMagerKelvinmS, m_lastTemperatureKelvin, temp.Value, out error);
                        double factor = CalculatePolynomFactor(RrsMagerStandardmS);
                        if (!string.IsNullOrEmpty(error))
                        {
                            m_dev.AuditMessage(AuditLevel.Error, error);
                            m_prop_calibrationProgress.Update(2);
                            return;
                        }
                        if (double.IsNaN(factor) || RrsMagerStandardmS == 0)
                        {
                            m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorInvalidCalibrationPoint);
                            m_prop_calibrationProgress.Update(2);
                            return;
                        }

                        // The raw correction ratio: entered conductivity times the polynomial
                        // factor, divided by cell constant times compensated conductance. A value
                        // of 1.0 means no correction is needed.
                        double calibFactor = factor * cond_mSPerCm / m_cellConstant.Value / RrsMagerStandardmS;

                        if (isUser)
                        {
                            #region Audit info
                            error = Resources.InfoCondOnePointCalibration;
                            error = string.Format(error, conductivity, temp.Value, m_prop_RhoMilliSiemens.Value.Value, m_lastTemperatureKelvin - 273.15);
                            m_dev.AuditMessage(AuditLevel.DirectUserAction | AuditLevel.Method, error);
                            #endregion

                            double calibFactorOld = 0.0;

                            if (m_factory_factor != null) calibFactorOld = m_factory_factor.Value;

                            // Converts the ratio to a user percentage relative to the factory
                            // factor. For example, ratio 1.05 with factory 2 gives 105·100/102 −
                            // 100 ≈ 2.94.
                            calibFactor = calibFactor * 100 * 100.0 / (calibFactorOld + 100) - 100.0;
                            
                            // Recombining the factory and user parts gives back the overall ratio,
                            // for example 1.02 · 1.0294 ≈ 1.05, checked as a deviation of 105.
                            double quotient = (100.0 + calibFactorOld) / 100;
                            quotient *= (100.0 + calibFactor) / 100.0;

                            SEBDevice.CheckState check = CheckCellDeviation(quotient * 100.0);
                            m_prop_calibrationProgress.Update((int)check);

                            // A deviation outside the limits stops before anything is sent. A
                            // warning still proceeds.
                            if (check == SEBDevice.CheckState.Error) return;

                            m_sentCalibrationInfo.Reset();
                            // Sends beta as 0 and "-" in the Cu field. CumulateEquationParts
                            // treats a null Cu as a one-point calibration and then ignores beta.
                            error = string.Format("{0},{1},-,{2}", Math.Round(calibFactor * 1000.0), 0, Math.Round(cond_mSPerCm / 1.0E-6));
                            //send to board       
                            m_driver.Main.TaskSend("CcSu", error);
                            // As in the two-point command, the comment is sent only if the user
                            // calibration reply arrives within two seconds.
                            if (m_sentCalibrationInfo.WaitOne(2000)) // 2s wait
                            {
                                error = string.Format("\"{0}\"", (comment ?? string.Empty).Replace("\"", string.Empty));
                                m_driver.Main.TaskSend("CcSc", error);
                            }
                        }
                        else
                        {

                         #region Audit info
                            error = Resources.InfoCondOnePointFactoryCalibration;
                            error = string.Format(error, conductivity, temp.Value,  m_prop_RhoMilliSiemens.Value.Value , m_lastTemperatureKelvin - 273.15);
                            m_dev.AuditMessage(AuditLevel.DirectUserAction | AuditLevel.Method, error);
                            #endregion

                            // The factory percentage is taken directly from the ratio, for example
                            // 1.05 becomes 5.0, with no earlier factor removed.
                            calibFactor = 100.0 * calibFactor - 100.0;

                            // Only the new factory factor is checked here. The existing user
                            // factor is not included in this deviation.
                            double quotient = (100.0 + calibFactor) / 100;

                            SEBDevice.CheckState check = CheckCellDeviation(quotient * 100.0);
                            m_prop_calibrationProgress.Update((int)check);

                            if (check == SEBDevice.CheckState.Error) return ;

                            //send to board
                            error = string.Format("{0},{1},,,,-,{2}",
                                     Math.Round(calibFactor * 1000.0), 0, Math.Round(cond_mSPerCm / 1.0E-6));
                            // The empty fields fall on the three offset positions of
                            // ParseFactoryCalibration, so beta, the Cu "-" and the Co value land
                            // on indexes 1, 5 and 6.
                            m_driver.Main.TaskSend("CcSf", error);
                        }
                        return;
                    }
                    // Reached when a conductivity or temperature parameter is missing or
                    // undefined.
                    m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorExecuteCalibrationCond);
                    m_prop_calibrationProgress.Update(2);
                }
                else
                {
                    m_dev.AuditMessage(AuditLevel.Error, m_lastError);
                    m_dev.AuditMessage(AuditLevel.Error, Resources.ErrorInvalidCalibrationPoint);
                    m_prop_calibrationProgress.Update(2);
                }
            }
        }
        #region Limitations

        /// <summary>
        /// Builds the cell-deviation struct. Lower limit and lower warning use the 10..100 type,
        /// and upper limit and upper warning use the 100..200 type, so lower bounds can never
        /// exceed 100 and upper bounds can never fall below it.
        /// </summary>
        private void InitLimitationCheck()
        {

            // typeRsd covers 10..200, the full span of the limit types, for the read-only
            // deviation value itself.
            ITypeDouble typeRsd = m_ddk.CreateDouble(10.0, 200.0, 2);
            ITypeInt typeCellDevLimit = m_ddk.CreateInt(10, 100);
            ITypeInt typeCellDevWarn = m_ddk.CreateInt(100, 200);

            typeRsd.Unit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.RSD);
            typeCellDevLimit.Unit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.RSD);
            typeCellDevWarn.Unit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.RSD);

            m_struct_CellDeviation = m_dev.CreateStruct("CellDeviation", Resources.hidEffectiveCellConstant);
            m_struct_CellDeviation.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;

            m_prop_CellDeviation = m_struct_CellDeviation.CreateStandardProperty(StandardPropertyID.CalibrationCapability, typeRsd);
            m_prop_CellDeviation.HelpText = Resources.hidEffectiveCellConstant;
            m_prop_CellDeviation.Writeable = false;
            m_prop_CellDeviation.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;

            m_prop_CellDeviationLowerLimit = m_struct_CellDeviation.CreateStandardProperty(StandardPropertyID.CalibrationMinDeviation, typeCellDevLimit);
            m_prop_CellDeviationLowerLimit.HelpText = Resources.hidEffectiveCellConstantLowerLimit;
            m_prop_CellDeviationLowerLimit.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            m_prop_CellDeviationLowerLimit.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetLimitation);
            m_prop_CellDeviationLowerLimit.OnSetProperty += new SetPropertyEventHandler(OnSetLowerLimit);
            // Defaults of 10 and 200 for both limits and warnings mean no warning can be raised
            // until the board reports tighter values or a user sets them.
            m_prop_CellDeviationLowerLimit.Update(10);

            m_prop_CellDeviationLowerWarning = m_struct_CellDeviation.CreateStandardProperty(StandardPropertyID.CalibrationMinWarning, typeCellDevLimit);
            m_prop_CellDeviationLowerWarning.HelpText = Resources.hidEffectiveCellConstantLowerWarning;
            m_prop_CellDeviationLowerWarning.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            m_prop_CellDeviationLowerWarning.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetLimitation);
            m_prop_CellDeviationLowerWarning.OnSetProperty += new SetPropertyEventHandler(OnSetLowerWarning);
            m_prop_CellDeviationLowerWarning.Update(10);

            m_prop_CellDeviationUpperLimit = m_struct_CellDeviation.CreateStandardProperty(StandardPropertyID.CalibrationMaxDeviation, typeCellDevWarn);
            m_prop_CellDeviationUpperLimit.HelpText = Resources.hidEffectiveCellConstantUpperLimit;
            m_prop_CellDeviationUpperLimit.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            m_prop_CellDeviationUpperLimit.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetLimitation);
            m_prop_CellDeviationUpperLimit.OnSetProperty += new SetPropertyEventHandler(OnSetUpperLimit);
            m_prop_CellDeviationUpperLimit.Update(200);

            m_prop_CellDeviationUpperWarning = m_struct_CellDeviation.CreateStandardProperty(StandardPropertyID.CalibrationMaxWarning, typeCellDevWarn);
            m_prop_CellDeviationUpperWarning.HelpText = Resources.hidEffectiveCellConstantUpperWarning;
            m_prop_CellDeviationUpperWarning.AuditLevel = AuditLevel.DirectUserAction | AuditLevel.Method;
            m_prop_CellDeviationUpperWarning.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetLimitation);
            m_prop_CellDeviationUpperWarning.OnSetProperty += new SetPropertyEventHandler(OnSetUpperWarning);
            m_prop_CellDeviationUpperWarning.Update(200);

            // Reading or setting the struct itself goes to the deviation value, which is
            // read-only.
            m_struct_CellDeviation.DefaultSetProperty = m_prop_CellDeviation;
            m_struct_CellDeviation.DefaultGetProperty = m_prop_CellDeviation;
        }

        /// <summary>
        /// Runs before any of the four limit properties is set. A user without performance-limit
        /// permission produces an error audit message.
        /// </summary>
        private void OnPreflightSetLimitation(SetPropertyEventArgs e)
        {
            if (!e.RunContext.UserInfo.MayChangePerformanceLimit)
                m_dev.AuditMessage(AuditLevel.Error, Mivotor.VWD3000.Properties.Resources.privilege_performance_limits);
        }

        /// <summary>
        /// The board message carries warning and limit as separate fields, so the limit is sent
        /// with a leading comma to land in the second field, matching ParseLimitation.
        /// </summary>
        private void OnSetLowerLimit(SetPropertyEventArgs e)
        {
            SetIntPropertyEventArgs newValue = e as SetIntPropertyEventArgs;
            if (newValue.NewValue == null)
                throw new ArgumentException(Properties.Resources.ae_internalError_expressionHasUndefinedValue);

            int limit = (int)newValue.NewValue;
            m_sebDevice.MainDevice.TaskSend("CcSlL", "," + limit);
        }

        /// <summary>
        /// The warning is sent without a comma so it fills the first field of the same "CcSlL"
        /// message.
        /// </summary>
        private void OnSetLowerWarning(SetPropertyEventArgs e)
        {
            SetIntPropertyEventArgs newValue = e as SetIntPropertyEventArgs;
            if (newValue.NewValue == null)
                throw new ArgumentException(Properties.Resources.ae_internalError_expressionHasUndefinedValue);

            int limit = (int)newValue.NewValue;
            m_sebDevice.MainDevice.TaskSend("CcSlL", "" + limit);
        }

        /// <summary>
        /// Upper limit, second field of "CcSuL", hence the leading comma.
        /// </summary>
        private void OnSetUpperLimit(SetPropertyEventArgs e)
        {
            SetIntPropertyEventArgs newValue = e as SetIntPropertyEventArgs;
            if (newValue.NewValue == null)
                throw new ArgumentException(Properties.Resources.ae_internalError_expressionHasUndefinedValue);

            int limit = (int)newValue.NewValue;
            m_sebDevice.MainDevice.TaskSend("CcSuL", "," + limit);
        }

        /// <summary>
        /// Upper warning, first field of "CcSuL".
        /// </summary>
        private void OnSetUpperWarning(SetPropertyEventArgs e)
        {
            SetIntPropertyEventArgs newValue = e as SetIntPropertyEventArgs;
            if (newValue.NewValue == null)
                throw new ArgumentException(Properties.Resources.ae_internalError_expressionHasUndefinedValue);

            int limit = (int)newValue.NewValue;
            m_sebDevice.MainDevice.TaskSend("CcSuL", "" + limit);
        }

        /// <summary>
        /// Takes the overall factor as a percentage, where 100 means no change. Limits are checked
        /// before warnings, so a value outside a limit is an Error even if it also crosses a
        /// warning. With the defaults 10/10/200/200, 105 is OK and 5 is an Error.
        /// </summary>
        internal SEBDevice.CheckState CheckCellDeviation(double cellDeviation)
        {
            SEBDevice.CheckState result = SEBDevice.CheckState.NotExecutedYet;
            string message = string.Empty;
            string limitUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.RSD);
                
            // A null bound is skipped, so with all four properties null every value is OK.
            if (m_prop_CellDeviationLowerLimit.Value != null  && m_prop_CellDeviationLowerLimit.Value > cellDeviation)
            {
                message = Resources.ErrorCellDeviationRange;
                message = string.Format(message, cellDeviation,limitUnit,
                    m_prop_CellDeviationLowerLimit.Value, limitUnit, 
                    m_prop_CellDeviationUpperLimit.Value, limitUnit);
                m_dev.AuditMessage(AuditLevel.Error, message);
                result = SEBDevice.CheckState.Error;
            }
            else if (m_prop_CellDeviationUpperLimit.Value != null && m_prop_CellDeviationUpperLimit.Value < cellDeviation)
            {
                message = Resources.ErrorCellDeviationRange;
                message = string.Format(message, cellDeviation, limitUnit,
                    m_prop_CellDeviationLowerLimit.Value, limitUnit, 
                    m_prop_CellDeviationUpperLimit.Value, limitUnit);
                m_dev.AuditMessage(AuditLevel.Error, message);
                result = SEBDevice.CheckState.Error;

            }
            else if (m_prop_CellDeviationLowerWarning.Value != null && m_prop_CellDeviationLowerWarning.Value > cellDeviation )
            {
                message = Resources.WarningCellDeviationLower;
                message = string.Format(message, cellDeviation, limitUnit,
                    m_prop_CellDeviationLowerWarning.Value, limitUnit);
                m_dev.AuditMessage(AuditLevel.Warning, message);
                result = SEBDevice.CheckState.Warning;
            }
            else if (m_prop_CellDeviationUpperWarning.Value != null && m_prop_CellDeviationUpperWarning.Value < cellDeviation )
            {
                message = Resources.WarningCellDeviationUpper;
                message = string.Format(message, cellDeviation, limitUnit,
                    m_prop_CellDeviationUpperWarning.Value, limitUnit);
                m_dev.AuditMessage(AuditLevel.Warning, message);
                result = SEBDevice.CheckState.Warning;
            }
            else
                result = SEBDevice.CheckState.OK;

            return result;
        }
        #endregion

        #region Parser
        /// <summary>
        /// Reads the first field as tenths of a degree, for example "250" becomes 25.0 °C. An empty
        /// message or unparseable field yields null.
        /// </summary>
        private void ParseRefTemp(string message, out double? temp_Celsius)
        {
            temp_Celsius = null;
            if (!string.IsNullOrEmpty(message))
            {
                string[] paras = message.Split(',');
                int? temp = SEBDevice.ParseInt32FromParameterArray(paras, 0);

                if (temp != null)
                {
                    temp_Celsius = temp.Value / 10.0;
                }
            }
        }

        /// <summary>
        /// Reads the first field as hundredths of %/K, for example "215" becomes 2.15, the inverse
        /// of the scaling used when the slope is sent.
        /// </summary>
        private void ParseRefTempSlope(string message, out double? slope)
        {
            slope = null;
            if (!string.IsNullOrEmpty(message))
            {
                string[] paras = message.Split(',');
                int? temp = SEBDevice.ParseInt32FromParameterArray(paras, 0);

                if (temp != null)
                {
                    slope = temp.Value / 100.0;
                }
            }
        }

        /// <summary>
        /// Every output starts as null or empty and is filled only from fields that parse. The
        /// layout is factor, beta, three offsets, Cu, Co, date, valid.
        /// </summary>
        private void ParseFactoryCalibration(string message, out double? calibration, out double? beta
            , out double? offset1, out double? offset2, out double? offset3,
                                      out double? cumSperCm, out double? comSperCm, out string date, out int? valid)
        {
            calibration = null;
            beta = null;
            offset1 = null;
            offset2 = null;
            offset3 = null;

            cumSperCm = null;
            comSperCm = null;
            date = string.Empty;
            valid = null;

            if (!string.IsNullOrEmpty(message))
            {
                string[] paras = message.Split(',');
                int? temp = SEBDevice.ParseInt32FromParameterArray(paras, 0);

                if (temp != null)
                {
                    // Factor in thousandths of a percent, for example 1500 becomes 1.5.
                    calibration = temp.Value / 1000.0;
                }

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 1);
                if (temp != null)
                {
                    // Beta in millionths, for example 25000 becomes 0.025.
                    beta = temp.Value / 1000000.0;
                }

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 2);
                if (temp != null)
                {
                    // Offsets in hundredths, for example 150 becomes 1.5, later scaled by 1.0E-6
                    // in CalculateConductivity.
                    offset1 = temp.Value / 100.0;
                }

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 3);
                if (temp != null)
                {
                    offset2 = temp.Value / 100.0;
                }

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 4);
                if (temp != null)
                {
                    offset3 = temp.Value / 100.0;
                }
                temp = SEBDevice.ParseInt32FromParameterArray(paras, 5);
                if (temp != null)
                {
                    cumSperCm = temp.Value / 1000.0;
                }

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 6);
                if (temp != null)
                {
                    comSperCm = temp.Value / 1000.0;
                }
                // "*" and "-" mean no date. A date that cannot be parsed is ignored and leaves the
                // empty string.
                if (paras.Length > 7 && paras[7] != "*" && paras[7] != "-")
                {
                    try
                    {
                        date = VWD3000_Main.ParseTimeT(paras[7]);
                    }
                    catch (Exception) { }
                }

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 8);
                if (temp != null)
                {
                    valid = temp.Value;
                }
            }
        }

        /// <summary>
        /// Same conventions as the factory parser without the three offsets, so the date and valid
        /// flag move to fields 4 and 5.
        /// </summary>
        private void ParseUserCalibration(string message, out double? calibration, out double? beta, out double? cu_mSperCm, out double? co_mSperCm, out string date, out int? valid)
        {
            calibration = null;
            beta = null;
            cu_mSperCm = null;
            co_mSperCm = null;

            date = string.Empty;
            valid = null;

            if (!string.IsNullOrEmpty(message))
            {
                string[] paras = message.Split(',');
                int? temp = SEBDevice.ParseInt32FromParameterArray(paras, 0);

                if (temp != null)
                {
                    calibration = temp.Value / 1000.0;
                }

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 1);
                if (temp != null)
                {
                    beta = temp.Value / 1000000.0;
                }

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 2);
                if (temp != null)
                {
                    cu_mSperCm = temp.Value / 1000.0;
                }

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 3);
                if (temp != null)
                {
                    co_mSperCm = temp.Value / 1000.0;
                }

                if (paras.Length > 4 && paras[4] != "*" && paras[4] != "-")
                {
                    try
                    {
                        date = VWD3000_Main.ParseTimeT(paras[4]);
                    }
                    catch (Exception) { }
                }

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 5);
                if (temp != null)
                {
                    valid = temp.Value;
                }
            }
        }

        /// <summary>
        /// Field layout is lower bound, upper bound, reference, f1..f7. Fields that are absent
        /// leave the bounds and reference null and the coefficients 0.0.
        /// </summary>
        private void ParseCoefficients(string message, out double? lowerLimit, out double? upperLimit, out double? rhoRef,
            out double f1, out double f2, out double f3, out double f4, out double f5, out double f6, out double f7)
        {
            lowerLimit = null;
            upperLimit = null;
            rhoRef = null;

            f1 = f2 = f3 = f4 = f5 = f6 = f7 = 0.0;

            if (!string.IsNullOrEmpty(message))
            {
                string[] paras = message.Split(',');
                int? temp = SEBDevice.ParseInt32FromParameterArray(paras, 0);
                // Bounds are in tenths, for example 5 and 20 become 0.5 and 2.0. A missing lower
                // bound makes the polynomial factor a fixed 1.0.
                if (temp != null)
                    lowerLimit = temp.Value / 10.0;
             
                temp = SEBDevice.ParseInt32FromParameterArray(paras, 1);
                if (temp != null)
                    upperLimit = temp.Value / 10.0;

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 2);
                // Reference conductance in thousandths of a millisiemens, for example 200 becomes
                // 0.2 mS.
                if (temp != null)
                    rhoRef = temp.Value / 1000.0;

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 3);
                // f1..f5 are scaled by 1/100000, while f6 and f7 use 1/1000000.
                if (temp != null)
                    f1 = temp.Value / 100000.0;

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 4);
                if (temp != null)
                    f2 = temp.Value / 100000.0;

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 5);
                if (temp != null)
                    f3 = temp.Value / 100000.0;

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 6);
                if (temp != null)
                    f4 = temp.Value / 100000.0;

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 7);
                if (temp != null)
                    f5 = temp.Value / 100000.0;

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 8);
                if (temp != null)
                    f6 = temp.Value / 1000000.0;

                temp = SEBDevice.ParseInt32FromParameterArray(paras, 9);
                if (temp != null)
                    f7 = temp.Value / 1000000.0;
            }
        }
        /// <summary>
        /// Field 0 is the warning and field 1 the limit, the same order the limit setters write to
        /// the board.
        /// </summary>
        private void ParseLimitation(string message, out int? warning, out int? limit)
        {
            warning = null;
            limit = null;
            if (!string.IsNullOrEmpty(message))
            {
                string[] paras = message.Split(',');
                warning = SEBDevice.ParseInt32FromParameterArray(paras, 0);
                limit = SEBDevice.ParseInt32FromParameterArray(paras, 1);
            }
        }
        #endregion

        /// <summary>
        /// Derives the effective cell constant and deviation from the factory and user factors,
        /// then picks the user or factory calibration as the source of m_beta, m_co_mSPerCm and the
        /// displayed calibration values and type. It must run after any change to the cell constant
        /// or to either calibration.
        /// </summary>
        private void CumulateEquationParts()
        {
            // Cleared first so the property stays null when no cell constant is known, which makes
            // CalculateConductivity report a missing cell constant.
            m_prop_effectiveCellConstant.Update(null);

            double? cumFac = null;
            // Each factor present multiplies in (100 + f) / 100. For example, factory 2.0 and user
            // −1.0 give 1.02 · 0.99 = 1.0098; with cell constant 1.0 the effective value is 1.0098
            // and the deviation 100.98.
            cumFac = 1.0;
            if (m_factory_factor != null)
            {
                cumFac = cumFac * ((100.0 + m_factory_factor.Value) / 100.0);
            }

            if (m_user_factor != null)
            {
                cumFac = cumFac * ((100.0 + m_user_factor.Value) / 100.0);
            }
            if (m_cellConstant != null) m_prop_effectiveCellConstant.Update(cumFac * m_cellConstant.Value);
            // The deviation is set even without a cell constant, so it can show a value while the
            // effective constant is null.
            m_prop_CellDeviation.Update(cumFac * 100.0);

            // The type is reset to Unknown, then overwritten by whichever of the four branches
            // below applies.
            m_prop_lastCalibrationType.Update((int)SEBDevice.LastCondCalibrationType.Unknown);
            //define userCalibration per default
            if (m_prop_isValid_user.Value != null && m_prop_isValid_user.Value.Value > 0)
            {
                // A positive user valid flag makes the user values win. Otherwise the factory
                // values apply, even if they are null.
                m_co_mSPerCm = m_user_Co_mSPerCm;

                if (m_user_Cu_mSPerCm == null) // means one point calibration
                {
                    m_prop_CalibValue1.Update(m_user_Co_mSPerCm); //for property user values
                    m_prop_lastCalibrationType.Update((int)SEBDevice.LastCondCalibrationType.User1Point);
                    m_beta = null;
                }
                else // two point calibration
                {
                    m_prop_CalibValue1.Update(m_user_Cu_mSPerCm); //for property user values
                    m_prop_CalibValue2.Update(m_user_Co_mSPerCm);
                    m_prop_lastCalibrationType.Update((int)SEBDevice.LastCondCalibrationType.User2Point);
                    m_beta = m_user_beta;
                }
            }
            else
            {
                // Factory values apply when the user flag is null or not positive. A missing
                // factory Cu selects one-point mode, which clears m_beta and so routes
                // CalculateConductivity to the polynomial.
                m_co_mSPerCm = m_factory_Co_mSPerCm;
                if (m_factory_Cu_mSPerCm == null) // means one point calibration
                {
                    m_prop_CalibValue1.Update(m_factory_Co_mSPerCm); //for property user values
                    m_prop_lastCalibrationType.Update((int)SEBDevice.LastCondCalibrationType.Factory1Point);
                    m_beta = null;
                }
                else // two point calibration
                {
                    m_prop_CalibValue1.Update(m_factory_Cu_mSPerCm); //for property user values
                    m_prop_CalibValue2.Update(m_factory_Co_mSPerCm);
                    m_prop_lastCalibrationType.Update((int)SEBDevice.LastCondCalibrationType.Factory2Point);
                    m_beta = m_factory_beta;
                }
            }

            string cellConstUnit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Conductivity);

            string message = Resources.OutputCondCumulated;
            message = string.Format(message, m_beta,  m_co_mSPerCm, cellConstUnit);

            // The selected beta and Co are audited after every recalculation, showing which
            // calibration now drives the conversion.
            m_dev.AuditMessage(AuditLevel.Method, message);
        }
    }
}
