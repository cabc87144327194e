/*
 * Turns raw pH-sensor counts from the sensor expansion board into pH values and runs user
 * calibration of that sensor. The constructor registers display properties, commands and limit
 * structs on the parent device. The Initialize* methods load board, factory and user calibration
 * strings plus limit strings, and each calibration load ends in CumulateEquationParts, which folds
 * every offset and slope into the two cumulative fields that Calculate_pH uses. SavepHValue and
 * SaveErrorMessage keep the latest counts, temperature and error, and the calibration command
 * handlers read that state. Points 1 and 2 must be buffered before the two-point command, and one-
 * and two-point results are limit-checked before they are sent to the board as "CpSu".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using CmHelpers;
using Mivotor.VWD3000.SensorExpansionBoard;

namespace Mivotor.VWD3000
{
	/// <summary>
	/// Class to calculate pH values
	/// </summary>
	internal class SEBpHCalculation
	{
		#region Constants
		private const double REFERENCE_VOLTAGE_VOLT = 4.096; //[Volt]
		/// <summary>
		/// The 4.096 V span is spread over 8388608 counts, the same span that bounds typeValueRaw,
		/// so one count is about 0.49 µV and 121160 counts come to about 0.05916 V.
		/// </summary>
		private const double VOLTAGE_PER_COUNT = REFERENCE_VOLTAGE_VOLT / 8388608; //[Volt per DAC-Count] 4.8828125e-7
		/// <summary>
		/// Ideal electrode slope per pH unit at 25 °C; every slope percentage in this class is
		/// relative to it, so 98 % means 0.98 × 0.05916 V.
		/// </summary>
		private const double PERFECT_SLOPE_VOLT = 0.05916; //[Volt]
		/// <summary>
		/// Temperature at which PERFECT_SLOPE_VOLT holds; measured voltages are scaled by (25 +
		/// 273.15) / T[K] before they are divided by a slope.
		/// </summary>
		private const double REFERENCE_TEMP_25_GRAD_CELSIUS = 25.0; //[°C]
		#endregion

		#region Private fields
		private IDDK m_ddk;
		private UnitConversion m_unitConv;
		private IDevice m_dev;
		/// <summary>
		/// Its Main.TaskSend carries calibration results, while limit changes go out through
		/// m_sebDevice.MainDevice.
		/// </summary>
		private Driver m_driver;
		private SEBDevice m_sebDevice;

		/// <summary>
		/// Board offset from InitializeBoardCalibration; stays 0 when the board reports none, and
		/// Cleanup sets it back to 0.
		/// </summary>
		private double m_boardOffset_mV; //[mV]
		/// <summary>
		/// Sum of the board, factory and user offsets, and the product of the factory and user
		/// slopes with PERFECT_SLOPE_VOLT. Both are rebuilt only by CumulateEquationParts, so the
		/// slope stays 0 until then, and Calculate_pH reports that as missing calibration.
		/// </summary>
		private double m_cumulativeOffset_Volt; //[Volt]
		private double m_cumulativeSlope_Volt; //[Volt]
		/// <summary>
		/// Parsed in InitializeFactoryCalibration; null when the sensor string lacks the field, in
		/// which case the calibration commands fall back to 0 mV and 100 %.
		/// </summary>
		private double? m_offset_mV_factory; //[mV]
		private double? m_slope_factory; //[%]
		/// <summary>
		/// Last sensor temperature from SavepHValue. The calibration commands use it when no
		/// Temperature parameter is given, and a saved error clears it.
		/// </summary>
		private double? m_temperature_Kelvin;
		/// <summary>
		/// Empty after a good reading, otherwise the saved error text; a non-empty value blocks the
		/// set-point and one-point calibration commands.
		/// </summary>
		private string m_lastError;

		#region Properties for the display pane
		// Calibration points
		IStringProperty m_prop_lastCalibration_user;
		/// <summary>
		/// 0 means no user calibration; 1 or 2 is the number of points, as decided in
		/// InitializeUserCalibration.
		/// </summary>
		private IIntProperty m_prop_lastCalibrationType;
		IIntProperty m_prop_lastCalibrationStatus;
		IDoubleProperty m_prop_pHCalibValue1;
		IDoubleProperty m_prop_pHCalibValue2;

		// Calibration point 1
		IDoubleProperty m_prop_pHCalibPoint1;
		IDoubleProperty m_prop_pHCalibPoint1Temp;
		/// <summary>
		/// Counts copied from m_prop_measured when the point is set; the two-point command clears
		/// them after every run.
		/// </summary>
		IIntProperty m_prop_pHCalibPoint1Raw;
		/// <summary>
		/// Uses the typeWithError scale (0 NotAvailable, 1 Available, 2 Error); the two-point
		/// command runs only when both point statuses are 1.
		/// </summary>
		IIntProperty m_prop_pHCalibPoint1Status;

		// Calibration point 2
		IDoubleProperty m_prop_pHCalibPoint2;
		IDoubleProperty m_prop_pHCalibPoint2Temp;
		IIntProperty m_prop_pHCalibPoint2Raw;
		IIntProperty m_prop_pHCalibPoint2Status;

		// CalibrationProgress
		IIntProperty m_prop_CalibrationProgress;

		// Measured values
		IIntProperty m_prop_measured;
		/// <summary>
		/// Last computed pH. m_prop_measured beside it holds the counts that calibration points
		/// copy, so a point can be set only after a reading has been saved.
		/// </summary>
		IDoubleProperty m_prop_pHValue;
		#endregion

		#region Properties for waveforms
		// Commands
		ICommand m_cmd_resetCalibration;
		ICommand m_cmd_bufferFirstCalibrationPoint;
		ICommand m_cmd_bufferSecondCalibrationPoint;
		ICommand m_cmd_OnePointCalibration;
		ICommand m_cmd_TwoPointCalibration;

		//Calibration values as struct - with Description field
		IStruct m_struct_Offset;
		/// <summary>
		/// Each struct exposes a read-only value plus lower and upper warning and limit properties,
		/// which CheckOffsetLimitation and CheckSlopeLimitation compare results against.
		/// </summary>
		IDoubleProperty m_prop_OffsetValue;
		IIntProperty m_prop_OffsetLowerLimit;
		IIntProperty m_prop_OffsetUpperLimit;
		IIntProperty m_prop_OffsetLowerWarning;
		IIntProperty m_prop_OffsetUpperWarning;
		IStruct m_struct_Slope;
		IDoubleProperty m_prop_SlopeValue;
		IIntProperty m_prop_SlopeLowerLimit;
		IIntProperty m_prop_SlopeUpperLimit;
		IIntProperty m_prop_SlopeLowerWarning;
		IIntProperty m_prop_SlopeUpperWarning;

		// Calibration points
		private List<IDoubleProperty> m_calibration_pH = new List<IDoubleProperty>();
		/// <summary>
		/// The constructor fills these in point order, so index 0 and index 1 address the same
		/// point in all three lists.
		/// </summary>
		private List<IDoubleProperty> m_calibration_TemperatureCelsius = new List<IDoubleProperty>();
		private List<IIntProperty> m_calibration_Counts = new List<IIntProperty>();
		#endregion
		#endregion

		#region Construktor
		/// <summary>
		/// Registers types, properties and commands on parent. InitLimitationCheck must run here
		/// because CumulateEquationParts and Cleanup read the slope, offset and limit properties it
		/// creates.
		/// </summary>
		public SEBpHCalculation(IDDK ddk, IDevice parent, Driver driver, SEBDevice sebDevice)
		{
			m_ddk = ddk;
			m_dev = parent;
			m_driver = driver;
			m_sebDevice = sebDevice;
			m_unitConv = new UnitConversion();

			#region Types
			ITypeString typeString = m_ddk.CreateString(50);

			ITypeInt typeCalibrated = m_ddk.CreateInt(0, 1);
			typeCalibrated.AddNamedValue("NotCalibrated", 0);
			typeCalibrated.AddNamedValue("Calibrated", 1);

			ITypeInt typeWithError = m_ddk.CreateInt(0, 2);
			typeWithError.AddNamedValue("NotAvailable", 0);
			typeWithError.AddNamedValue("Available", 1);
			typeWithError.AddNamedValue("Error", 2);

			// Progress scale shared by the calibration commands: -1 before any run, then OK,
			// Warning or Error. The two-point command keeps the larger of two states, so Error
			// must stay the highest value.
			ITypeInt typeStatus = m_ddk.CreateInt(-1, 2);
			typeStatus.AddNamedValue("NotExecutedYet", -1);
			typeStatus.AddNamedValue("OK", 0);
			typeStatus.AddNamedValue("Warning", 1);
			typeStatus.AddNamedValue("Error", 2);

			ITypeDouble typeValuepH = m_ddk.CreateDouble(0.0, 14.0, 3);
			// Signed range of the raw counts, matching the count span that VOLTAGE_PER_COUNT is
			// based on.
			ITypeInt typeValueRaw = m_ddk.CreateInt(-8388608, 8388607);

			// Calibration temperatures are entered in °C from -30 to 120, and the calculations add
			// 273.15 to get Kelvin.
			ITypeDouble typeValueTemp = m_ddk.CreateDouble(-30, 120, 2);
			typeValueTemp.Unit = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.DegreeCelsius);//"°C";

			ITypeInt typeNumberOfPoints = m_ddk.CreateInt(0, 2);
			#endregion


			#region Calibration points
			m_prop_lastCalibration_user = parent.CreateProperty("pHCalibLastDate", Resources.hidpHCalibLastDate, typeString);
			m_prop_lastCalibration_user.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_lastCalibrationStatus = parent.CreateProperty("pHCalibStatus", Resources.hidpHCalibrationStatus, typeCalibrated);
			m_prop_lastCalibrationStatus.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			// Lower and upper pH of the stored user calibration, filled from fields 2 and 3 of the
			// user string.
			m_prop_pHCalibValue1 = parent.CreateProperty("pHCalibValue1", Resources.hidpHCalibValue1, typeValuepH);
			m_prop_pHCalibValue1.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_pHCalibValue2 = parent.CreateProperty("pHCalibValue2", Resources.hidpHCalibValue2, typeValuepH);
			m_prop_pHCalibValue2.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_lastCalibrationType = parent.CreateProperty("phCalibType", Resources.hidpHCalibrationType, typeNumberOfPoints);
			m_prop_lastCalibrationType.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.MassSpecStatus;
			#endregion

			InitLimitationCheck();

			#region Current measured values
			m_prop_measured = parent.CreateProperty("pHMeasured", Resources.hidMeasuredpH, typeValueRaw);
			m_prop_measured.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.MassSpecStatus;
			m_prop_pHValue = parent.CreateProperty("pHValue", Resources.hidpH, typeValuepH);
			m_prop_pHValue.AuditLevel = AuditLevel.Method;
			#endregion

			#region Commands
			m_prop_CalibrationProgress = parent.CreateProperty("pHCalibrationProgress", Resources.hidpHCalibProgress, typeStatus);
			m_prop_CalibrationProgress.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			// Stays NotExecutedYet until a calibration command or ResetCalibration sets it.
			m_prop_CalibrationProgress.Update(-1);

			m_cmd_OnePointCalibration = parent.CreateCommand("pHOnePointCalibration", Resources.hidpHOnePointCalibration);
			m_cmd_OnePointCalibration.AddParameter("pH", Resources.hidpHCalibrationpHNominal, typeValuepH);
			m_cmd_OnePointCalibration.AddParameter("Temperature", Resources.hidpHCalibrationTemperature, typeValueTemp);
			m_cmd_OnePointCalibration.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_cmd_OnePointCalibration.OnCommand += new CommandEventHandler(OnePointCalibrationPoint_OnCommand);

			m_cmd_resetCalibration = parent.CreateCommand("pHClearCalibrationPoints", Resources.hidpHResetCalibration);
			m_cmd_resetCalibration.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_cmd_resetCalibration.OnCommand += new CommandEventHandler(ResetCalibration_OnCommand);

			m_cmd_bufferFirstCalibrationPoint = parent.CreateCommand("pHSetCalibrationPoint1", Resources.hidpHSetCalibrationPoint1);
			m_cmd_bufferFirstCalibrationPoint.AddParameter("pH", Resources.hidpHCalibrationpHNominal, typeValuepH);
			m_cmd_bufferFirstCalibrationPoint.AddParameter("Temperature", Resources.hidpHCalibrationTemperature, typeValueTemp);
			m_cmd_bufferFirstCalibrationPoint.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_cmd_bufferFirstCalibrationPoint.OnCommand += new CommandEventHandler(SetFirstCalibrationPoint_OnCommand);
			m_prop_pHCalibPoint1 = parent.CreateProperty("pHCalibrationPoint1", Resources.hidpHCalibPoint1, typeValuepH);
			m_prop_pHCalibPoint1.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_calibration_pH.Add(m_prop_pHCalibPoint1); //for index
			m_prop_pHCalibPoint1Status = parent.CreateProperty("pHCalibrationPoint1Status", Resources.hidpHCalibPoint1Status, typeWithError);
			m_prop_pHCalibPoint1Status.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_pHCalibPoint1Status.Update(0); // NotAvailable
			m_prop_pHCalibPoint1Temp = parent.CreateProperty("pHCalibrationPoint1Temp", Resources.hidpHCalibPoint1Temp, typeValueTemp);
			m_prop_pHCalibPoint1Temp.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_calibration_TemperatureCelsius.Add(m_prop_pHCalibPoint1Temp); //for index
			m_prop_pHCalibPoint1Raw = parent.CreateProperty("pHCalibrationPoint1Raw", Resources.hidpHCalibPoint1Raw, typeValueRaw);
			m_prop_pHCalibPoint1Raw.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.MassSpecStatus;
			m_calibration_Counts.Add(m_prop_pHCalibPoint1Raw); //for index

			m_cmd_bufferSecondCalibrationPoint = parent.CreateCommand("pHSetCalibrationPoint2", Resources.hidpHSetCalibrationPoint2);
			m_cmd_bufferSecondCalibrationPoint.AddParameter("pH", Resources.hidpHCalibrationpHNominal, typeValuepH);
			m_cmd_bufferSecondCalibrationPoint.AddParameter("Temperature", Resources.hidpHCalibrationTemperature, typeValueTemp);
			m_cmd_bufferSecondCalibrationPoint.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_cmd_bufferSecondCalibrationPoint.OnCommand += new CommandEventHandler(SetSecondCalibrationPoint_OnCommand);
			m_prop_pHCalibPoint2 = parent.CreateProperty("pHCalibrationPoint2", Resources.hidpHCalibPoint2, typeValuepH);
			m_prop_pHCalibPoint2.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_calibration_pH.Add(m_prop_pHCalibPoint2); //for index
			m_prop_pHCalibPoint2Status = parent.CreateProperty("pHCalibrationPoint2Status", Resources.hidpHCalibPoint2Status, typeWithError);
			m_prop_pHCalibPoint2Status.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_pHCalibPoint2Status.Update(0); // NotAvailable
			m_prop_pHCalibPoint2Temp = parent.CreateProperty("pHCalibrationPoint2Temp", Resources.hidpHCalibPoint2Temp, typeValueTemp);
			m_prop_pHCalibPoint2Temp.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_calibration_TemperatureCelsius.Add(m_prop_pHCalibPoint2Temp); //for index
			m_prop_pHCalibPoint2Raw = parent.CreateProperty("pHCalibrationPoint2Raw", Resources.hidpHCalibPoint2Raw, typeValueRaw);
			m_prop_pHCalibPoint2Raw.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.MassSpecStatus;
			m_calibration_Counts.Add(m_prop_pHCalibPoint2Raw); //for index

			m_cmd_TwoPointCalibration = parent.CreateCommand("pHTwoPointCalibration", Resources.hidpHTwoPointCalibration);
			m_cmd_TwoPointCalibration.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_cmd_TwoPointCalibration.OnCommand += new CommandEventHandler(TwoPointCalibrationPoint_OnCommand);
			#endregion

		}
		#endregion

		#region Private methods

		/// <summary>
		/// Restores defaults: board offset 0, cleared limits, slope and offset values, date and
		/// status, then ResetCalibration clears the buffered points and progress. The cumulative
		/// offset and slope keep their values until an Initialize* method runs
		/// CumulateEquationParts again.
		/// </summary>
		public void Cleanup()
		{
			m_slope_factory = 100;
			m_prop_SlopeValue.Update(100);
			m_boardOffset_mV = 0.0;
			// A null limit makes CheckOffsetLimitation and CheckSlopeLimitation skip that bound,
			// because each test checks HasValue first.
			m_prop_OffsetLowerWarning.Update(null);
			m_prop_OffsetLowerLimit.Update(null);
			m_prop_SlopeLowerWarning.Update(null);
			m_prop_SlopeLowerLimit.Update(null);
			m_prop_OffsetUpperWarning.Update(null);
			m_prop_OffsetUpperLimit.Update(null);
			m_prop_SlopeUpperWarning.Update(null);
			m_prop_SlopeUpperLimit.Update(null);
			m_prop_SlopeValue.Update(null);
			m_prop_OffsetValue.Update(null);
			m_prop_lastCalibration_user.Update("");
			m_prop_lastCalibrationStatus.Update(null);
			ResetCalibration();
		}

		/// <summary>
		/// Gets the factory calibration values from the sensor.
		/// </summary>
		internal void InitializeFactoryCalibration(string message)
		{
			string dateT;
			int? valid;
			// Fields are comma-separated: 0 is the offset in thousandths of a mV, 1 the slope in
			// hundredths of a %, 2 the date, 3 a validity flag. For example "-1500,9850,…" gives
			// -1.5 mV and 98.5 %.
			ParsepHCalibration(message, out m_offset_mV_factory, out m_slope_factory, out dateT, out valid);//Parse values
			// Output in IOQ message
			string unitSlope = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Percent);//"%";
			string unitOffset = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Volt_10pow_minus_3);//"mV"
			string outputMessage = Resources.OutputpHFactoryCalibration;
			// A null offset or slope is formatted as empty text in the audit line.
			outputMessage = String.Format(outputMessage, m_offset_mV_factory, unitOffset, m_slope_factory, unitSlope);
			m_dev.AuditMessage(AuditLevel.HardwareSettings | AuditLevel.MassSpecStatus, outputMessage);
			// Rebuilds the cumulative equation so the next Calculate_pH uses the new factory
			// values.
			CumulateEquationParts();
		}

		/// <summary>
		/// Gets the user calibration values from the sensor.
		/// </summary>
		/// <param name="message"></param>
		internal void InitializeUserCalibration(string message)
		{
			double? offset_mV;
			double? slope;
			string date;
			int? status;
			double? pH1, pH2;
			// Same layout as the factory string, but with pH1 and pH2 in hundredths in fields 2
			// and 3, the date in field 4 and the status in field 5.
			ParsepHUserCalibration(message, out offset_mV, out slope, out pH1, out pH2, out date, out status);	// Parse values
			// save values
			m_prop_OffsetValue.Update(offset_mV);
			m_prop_SlopeValue.Update(slope);
			// Type is 0 unless the status is positive. Then a missing pH2 marks a one-point
			// calibration, whose command leaves that field empty, and a present pH2 marks two
			// points.
			m_prop_lastCalibrationType.Update(0);
			if (status.HasValue && status.Value > 0) // user was calibrated
			{
				if (!pH2.HasValue) // one point
					m_prop_lastCalibrationType.Update(1);
				else // 2 points
					m_prop_lastCalibrationType.Update(2);
			}
			m_prop_pHCalibValue1.Update(pH1);
			m_prop_pHCalibValue2.Update(pH2);
			m_prop_lastCalibration_user.Update(date);
			m_prop_lastCalibrationStatus.Update(status);
			// audit output
			string unitSlope = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Percent);//"%";
			string unitOffset = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Volt_10pow_minus_3);//"mV"
			string outputMessage = Resources.OutputpHUserCalibration;
			outputMessage = String.Format(outputMessage, offset_mV, unitOffset, slope, unitSlope);
			m_dev.AuditMessage(AuditLevel.HardwareSettings | AuditLevel.MassSpecStatus, outputMessage);
			// Reads the user offset and slope back from the properties updated just above, so
			// those updates must come before this call.
			CumulateEquationParts();
		}

		/// <summary>
		/// Gets the board offset value (if available). This value will be used for each auto zero.
		/// </summary>
		/// <param name="offset_mV"></param>
		internal void InitializeBoardCalibration(double? offset_mV)
		{
			// A null offset keeps the previous board offset instead of zeroing it, and the audit
			// line then reports that kept value.
			if (offset_mV.HasValue)
				m_boardOffset_mV = offset_mV.Value;

			// audit output
			string unitOffset = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Volt_10pow_minus_3);//"mV"
			string outputMessage = Resources.OutputpHBoardCalibration;
			outputMessage = String.Format(outputMessage, m_boardOffset_mV, unitOffset);
			m_dev.AuditMessage(AuditLevel.HardwareSettings | AuditLevel.MassSpecStatus, outputMessage);
			CumulateEquationParts();
		}

		/// <summary>
		/// Save pH value and temperature.
		/// </summary>
		/// <param name="counts"></param>
		/// <param name="pH"></param>
		/// <param name="temperature_Kelvin"></param>
		internal void SavepHValue(int counts, double pH, double? temperature_Kelvin)
		{
			// Stores the reading that the set-point and one-point commands copy as raw counts;
			// clearing m_lastError below enables those commands again.
			m_prop_measured.Update(counts);
			m_prop_pHValue.Update(pH);
			m_temperature_Kelvin = temperature_Kelvin;

			// Error
			m_lastError = String.Empty;
		}

		/// <summary>
		/// Save error and reset values.
		/// </summary>
		/// <param name="error"></param>
		internal void SaveErrorMessage(string error)
		{
			// A null or empty error only clears m_lastError and keeps the last reading. A real
			// error also nulls the counts, pH and temperature, so the calibration commands then
			// find no measured counts.
			m_lastError = error;
			if (!String.IsNullOrEmpty(error))
			{
				m_prop_measured.Update(null);
				m_prop_pHValue.Update(null);
				m_temperature_Kelvin = null;
			}
		}

		/// <summary>
		/// Calculate the pH value.
		/// </summary>
		/// <param name="counts"></param>
		/// <param name="temperature_Kelvin"></param>
		/// <param name="msg"></param>
		/// <returns></returns>
		internal double? Calculate_pH(int counts, double temperature_Kelvin, out string msg)
		{
			double? pH = null;

			// The board check comes first; its non-empty text is returned in msg with a null pH.
			msg = m_sebDevice.CheckBoardAvailable();
			if (String.IsNullOrEmpty(msg))
			{
				// At 35 °C the factor is 298.15 / 308.15 ≈ 0.968, which scales the voltage to its
				// 25 °C equivalent.
				double temperatureFactor = (REFERENCE_TEMP_25_GRAD_CELSIUS + 273.15 /* °C to K*/) / temperature_Kelvin; //calculate factor to convert reference temperature
				// A zero slope means CumulateEquationParts has not run or a 0 % slope was loaded,
				// so the division is skipped and msg names the missing calibration. Example:
				// offset 0, slope 0.05916 V, 25 °C and -121160 counts give -(-0.05916 / 0.05916) +
				// 7 ≈ 8.00. Positive voltages give a pH below 7.
				if (m_cumulativeSlope_Volt != 0)
					pH = -((VOLTAGE_PER_COUNT * counts - m_cumulativeOffset_Volt) * temperatureFactor / m_cumulativeSlope_Volt) + 7.0;
				else
					msg = Resources.ErrorpHMissingCalibration;
			}

			return pH;
		}
		#endregion

		#region Waveforms

		#region Reset calibration
		/// <summary>
		/// Clears both buffered points, marks them NotAvailable and sets progress back to
		/// NotExecutedYet; the stored offset, slope and limits are left as they are.
		/// </summary>
		internal void ResetCalibration()
		{
			m_prop_pHCalibPoint1.Update(null);
			m_prop_pHCalibPoint2.Update(null);
			m_prop_pHCalibPoint1Raw.Update(null);
			m_prop_pHCalibPoint2Raw.Update(null);
			m_prop_pHCalibPoint1Temp.Update(null);
			m_prop_pHCalibPoint2Temp.Update(null);
			m_prop_pHCalibPoint1Status.Update(0); // NotAvailable
			m_prop_pHCalibPoint2Status.Update(0); // NotAvailable
			m_prop_CalibrationProgress.Update((int)SEBDevice.CheckState.NotExecutedYet);
		}

		private void ResetCalibration_OnCommand(CommandEventArgs args)
		{
			ResetCalibration();
		}
		#endregion

		#region Calibration calculation
		/// <summary>
		/// Calculates offset and slope from two calibration points.
		/// </summary>
		internal void Calculate_Calibration_Parameters(double[] pH, int[] raw, double[] tempCelsius, double existingOffset, double existingSlope, out double offset, out double slope)
		{
			// The slope stays at 100 when neither point can yield a slope.
			offset = 0.0;
			slope = 100.0;
			// a point with pH 7 is always used as second point
			int first = 0;
			int second = 1;
			// Swapping puts a pH 7 point, if there is one, at index second. pHRatio then becomes 0
			// and the offset reduces to voltageSecond, the reading at pH 7.
			if (pH[0] == 7.0)
			{
				first = 1;
				second = 0;
			}
			// Voltages are taken relative to the board plus factory offset passed in, so the
			// offset found below is the user part on top of it.
			double voltageFirst = VOLTAGE_PER_COUNT * raw[first] - existingOffset; //[volt]
			double voltageSecond = VOLTAGE_PER_COUNT * raw[second] - existingOffset; //[volt]
			double temperatureRatio = (tempCelsius[second] + 273.15) / (tempCelsius[first] + 273.15);
			double pHRatio = (pH[second] - 7.0) / (pH[first] - 7.0);
			// Assumes both points lie on one line through the offset at pH 7, with the voltage
			// proportional to absolute temperature, and solves for that offset. For example, pH 4
			// and 10 at equal temperatures give pHRatio -1 and an offset of (v1 + v2) / 2.
			offset = (voltageFirst * temperatureRatio * pHRatio - voltageSecond) / (temperatureRatio * pHRatio - 1.0); //[volt]

			double? slopeFirst = null;
			double? slopeSecond = null;
			if (pH[first] != 7.0)
			{
				double temperatureFactor = 298.15 / (tempCelsius[first] + 273.15);
				// Each slope is the ratio to PERFECT_SLOPE_VOLT after scaling to 25 °C; a pH 7
				// point carries no slope information and is skipped.
				slopeFirst = -(voltageFirst - offset) * temperatureFactor / (pH[first] - 7.0) / PERFECT_SLOPE_VOLT;
			}
			if (pH[second] != 7.0)
			{
				double temperatureFactor = 298.15 / (tempCelsius[second] + 273.15);
				slopeSecond = -(voltageSecond - offset) * temperatureFactor / (pH[second] - 7.0) / PERFECT_SLOPE_VOLT;
			}

			// With both slopes available the result is their mean; with one it is that one; with
			// none the method returns with slope 100.
			if (slopeFirst.HasValue && slopeSecond.HasValue)
				slope = (slopeFirst.Value + slopeSecond.Value) / 2.0;
			else if (slopeFirst.HasValue)
				slope = slopeFirst.Value;
			else if (slopeSecond.HasValue)
				slope = slopeSecond.Value;
			else
				return;
			// Expressed relative to the factory slope, so the product formed in
			// CumulateEquationParts equals the measured slope. A ratio of 1.0 with factory 98 %
			// gives 102.04 %, and 0.98 × 1.0204 ≈ 1.0.
			slope = slope * 100.0 * 100.0 / existingSlope; //[%] relative to the existing slope
		}

		/// <summary>
		/// Calculates the slope from one calibration point.
		/// </summary>
		internal void Calculate_Calibration_Slope(double pH, int raw, double tempCelsius, double existingOffset, double existingSlope, out double slope)
		{
			// Treats the board plus factory offset as final, so the line runs through it at pH 7.
			// Example: pH 4 at 25 °C with 363479 counts (≈ 0.17748 V) and no offset gives a ratio
			// of 1.0, which is 100 % against a 100 % factory slope. The one-point command rejects
			// pH 7 first because it would divide by zero.
			double voltage = VOLTAGE_PER_COUNT * raw - existingOffset; //[volt]
			double temperatureFactor = 298.15 / (tempCelsius + 273.15);
			slope = -voltage * temperatureFactor / (pH - 7.0) / PERFECT_SLOPE_VOLT;
			slope = slope * 100.0 * 100.0 / existingSlope; //[%] relative to the existing slope
		}
		#endregion

		#region Calibration points
		/// <summary>
		/// Buffers point 1: pH from the command, temperature from the command or else the sensor,
		/// and counts from the latest saved reading. A saved error, a missing pH, a missing
		/// temperature or a missing reading sets the point status to Error and writes an audit
		/// warning.
		/// </summary>
		private void SetFirstCalibrationPoint_OnCommand(CommandEventArgs args)
		{
			if (String.IsNullOrEmpty(m_lastError))
			{
				IDoubleParameterValue paramValue_pH = args.ParameterValue(args.Command.FindParameter("pH")) as IDoubleParameterValue; //[]
				IDoubleParameterValue paramValue_Temperature = args.ParameterValue(args.Command.FindParameter("Temperature")) as IDoubleParameterValue; //[grad Celsius]
				if (paramValue_pH != null && paramValue_pH.Value.HasValue)
				{
					double? pH = paramValue_pH.Value; //[]
					double? temperature = null; //[grad Celsius]
					// An explicit Temperature parameter takes precedence over the sensor value;
					// the sensor value is converted from Kelvin, so 298.15 K becomes 25 °C.
					if (paramValue_Temperature != null && paramValue_Temperature.Value.HasValue) //if temperature is given 
						temperature = paramValue_Temperature.Value; //[grad Celsius]
					else if (m_temperature_Kelvin.HasValue) //take the sensor temperature
						temperature = m_temperature_Kelvin.Value - 273.15; //[grad Celsius]
					else
					{
						// error message
						m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorpHMissingTemperature);
						// With no temperature the status is set to Error here, and the check below
						// fails as well, so a second warning is audited.
						m_prop_pHCalibPoint1Status.Update((int)SEBDevice.CheckState.Error);
					}

					// The point is taken only when a reading is present; after SaveErrorMessage
					// with a real error the counts are null and the point is refused.
					if (pH.HasValue && m_prop_measured.Value.HasValue && temperature.HasValue)
					{
						m_prop_pHCalibPoint1.Update(pH);
						m_prop_pHCalibPoint1Raw.Update(m_prop_measured.Value);
						m_prop_pHCalibPoint1Temp.Update(temperature);
						m_prop_pHCalibPoint1Status.Update(1); // Available
					}
					else
					{
						// error message
						m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorInvalidCalibrationPoint);
						m_prop_pHCalibPoint1Status.Update((int)SEBDevice.CheckState.Error);
					}
				}
				else
				{
					// error message
					m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorpHSetCalibrationPoint);
					m_prop_pHCalibPoint1Status.Update((int)SEBDevice.CheckState.Error);
				}
			}
			else // preflight error
			{
				m_dev.AuditMessage(AuditLevel.Warning, m_lastError);
				m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorInvalidCalibrationPoint);
				m_prop_pHCalibPoint1Status.Update((int)SEBDevice.CheckState.Error);
			}
		}
		/// <summary>
		/// Same steps as point 1, applied to the point 2 properties; the two handlers must stay
		/// alike because the two-point command reads both points.
		/// </summary>
		private void SetSecondCalibrationPoint_OnCommand(CommandEventArgs args)
		{
			if (String.IsNullOrEmpty(m_lastError))
			{
				IDoubleParameterValue paramValue_pH = args.ParameterValue(args.Command.FindParameter("pH")) as IDoubleParameterValue;
				IDoubleParameterValue paramValue_Temperature = args.ParameterValue(args.Command.FindParameter("Temperature")) as IDoubleParameterValue;
				if (paramValue_pH != null && paramValue_pH.Value.HasValue)
				{
					double? pH = paramValue_pH.Value; //[]
					double? temperature = null; //[grad Celsius]
					if (paramValue_Temperature != null && paramValue_Temperature.Value.HasValue) //if temperature is given 
						temperature = paramValue_Temperature.Value; //[grad Celsius]
					else if (m_temperature_Kelvin.HasValue) //take the sensor temperature
						temperature = m_temperature_Kelvin.Value - 273.15; //[grad Celsius]
					else
					{
						// error message
						m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorpHMissingTemperature);
						m_prop_pHCalibPoint2Status.Update((int)SEBDevice.CheckState.Error);
					}

					if (pH.HasValue && m_prop_measured.Value.HasValue && temperature.HasValue)
					{
						m_prop_pHCalibPoint2.Update(pH);
						m_prop_pHCalibPoint2Raw.Update(m_prop_measured.Value);
						m_prop_pHCalibPoint2Temp.Update(temperature);
						m_prop_pHCalibPoint2Status.Update(1); // Available
					}
					else
					{
						// error message
						m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorInvalidCalibrationPoint);
						m_prop_pHCalibPoint2Status.Update((int)SEBDevice.CheckState.Error);
					}
				}
				else
				{
					// error message
					m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorpHSetCalibrationPoint);
					m_prop_pHCalibPoint2Status.Update((int)SEBDevice.CheckState.Error);
				}
			}
			else // preflight error
			{
				m_dev.AuditMessage(AuditLevel.Warning, m_lastError);
				m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorInvalidCalibrationPoint);
				m_prop_pHCalibPoint2Status.Update((int)SEBDevice.CheckState.Error);
			}
		}
		#endregion

		#region Calibrate with 1 calibration point
		/// <summary>
		/// Computes only a slope from the current reading and treats the board plus factory offset
		/// as fixed. Checks run in this order: board, sensor, saved error, pH parameter,
		/// temperature, pH 7, reading. A slope outside the limits is audited but not sent.
		/// </summary>
		private void OnePointCalibrationPoint_OnCommand(CommandEventArgs args)
		{
			// check board available
			string msg = m_sebDevice.CheckBoardAvailable();
			if (!String.IsNullOrEmpty(msg))
			{
				m_dev.AuditMessage(AuditLevel.Warning, msg);
				m_prop_CalibrationProgress.Update((int)SEBDevice.CheckState.Error);
				return;
			}
			// check pH sensor available
			if (!m_sebDevice.pHSensorAvailable())
			{
				m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorpHSensorNotAvailable);
				m_prop_CalibrationProgress.Update((int)SEBDevice.CheckState.Error);
				return;
			}

			if (String.IsNullOrEmpty(m_lastError))
			{
				IDoubleParameterValue paramValue_pH = args.ParameterValue(args.Command.FindParameter("pH")) as IDoubleParameterValue;
				IDoubleParameterValue paramValue_Temperature = args.ParameterValue(args.Command.FindParameter("Temperature")) as IDoubleParameterValue;
				if (paramValue_pH != null && paramValue_pH.Value.HasValue)
				{
					double? pH = paramValue_pH.Value;
					double? temperature = null; //[grad Celsius]
					if (paramValue_Temperature != null && paramValue_Temperature.Value.HasValue) //if temperature is given 
						temperature = paramValue_Temperature.Value; //[grad Celsius]
					else if (m_temperature_Kelvin.HasValue) //take the sensor temperature
						temperature = m_temperature_Kelvin.Value - 273.15; //[grad Celsius]
					else
					{
						// error message
						m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorpHMissingTemperature);
						m_prop_CalibrationProgress.Update((int)SEBDevice.CheckState.Error);
					}

					// pH 7 would make (pH - 7) zero in Calculate_Calibration_Slope, so it is
					// refused here.
					if (pH == 7.0) // neutral pH gives no slope
					{
						m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorInvalidpHonePointCalibration);
						m_prop_CalibrationProgress.Update((int)SEBDevice.CheckState.Error);
					}
					else if (pH.HasValue && m_prop_measured.Value.HasValue && temperature.HasValue)
					{
						// The board offset in mV plus the factory offset in mV, both converted to
						// V; for example, 1.5 mV and -2 mV give -0.0005 V. A missing factory slope
						// falls back to 100 %.
						double boardOffset = m_boardOffset_mV * 0.001 /*[mV] to [volt]*/; //[volt]
						double factorySlope = 100.0; //[%] factory slope default
						if (m_offset_mV_factory.HasValue)
							boardOffset += 0.001 * (double)m_offset_mV_factory; //[volt]
						if (m_slope_factory.HasValue)
							factorySlope = m_slope_factory.Value; //[]
						// send info to audit log
						string msgpH1 = Resources.InfopHOnePointCalibration;
						msgpH1 = String.Format(msgpH1, pH, temperature, m_prop_measured.Value);
						m_dev.AuditMessage(AuditLevel.HardwareSettings | AuditLevel.PressureSwitch, msgpH1);

						double slope; //[]
						Calculate_Calibration_Slope(pH.Value, m_prop_measured.Value.Value, temperature.Value, boardOffset, factorySlope, out slope); // calculation
						// limit check
						SEBDevice.CheckState slopeState = CheckSlopeLimitation(slope); // check limit
						// Progress shows the limit state; a Warning still sends the result, and
						// only an Error stops it.
						m_prop_CalibrationProgress.Update((int)slopeState);
						if (slopeState != SEBDevice.CheckState.Error)
						{
							// send command
							msgpH1 = String.Format(",{0},{1},", Math.Round(slope * 100), (int)Math.Round(pH.Value * 100));
							// Fields are an empty offset, the slope in hundredths of a %, the pH
							// in hundredths, and an empty last field; 102.04 % at pH 4 gives
							// ",10204,400,". This is the field order ParsepHUserCalibration
							// parses.
							m_driver.Main.TaskSend("CpSu", msgpH1);
						}
					}
					else
					{
						// error message
						m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorInvalidCalibrationPoint);
						m_prop_CalibrationProgress.Update((int)SEBDevice.CheckState.Error);
					}
				}
				else
				{
					// error message
					m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorExecuteOnePointCalibration);
					m_prop_CalibrationProgress.Update((int)SEBDevice.CheckState.Error);
				}
			}
			else // preflight error
			{
				m_dev.AuditMessage(AuditLevel.Warning, m_lastError);
				m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorInvalidCalibrationPoint);
				m_prop_CalibrationProgress.Update((int)SEBDevice.CheckState.Error);
			}
		}
		#endregion

		#region Calibrate with 2 calibration points
		/// <summary>
		/// Needs both buffered points Available, computes the offset and slope from them, checks
		/// both against their limits and sends them unless either check returns Error. Whatever the
		/// outcome, the counts and statuses are cleared at the end, so both points must be set
		/// again before another run.
		/// </summary>
		private void TwoPointCalibrationPoint_OnCommand(CommandEventArgs args)
		{
			// check board available
			string msg = m_sebDevice.CheckBoardAvailable();
			if (!String.IsNullOrEmpty(msg))
			{
				m_dev.AuditMessage(AuditLevel.Warning, msg);
				m_prop_CalibrationProgress.Update((int)SEBDevice.CheckState.Error);
			}
			// check pH sensor available
			else if (!m_sebDevice.pHSensorAvailable())
			{
				m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorpHSensorNotAvailable);
				m_prop_CalibrationProgress.Update((int)SEBDevice.CheckState.Error);
			}
			// error check for calibration input values (both points must be available)
			else if (m_prop_pHCalibPoint1Status.Value != 1 || m_prop_pHCalibPoint2Status.Value != 1)
			{
				m_dev.AuditMessage(AuditLevel.Warning, Resources.ErrorpHMissingCalibrationPoints);
				m_prop_CalibrationProgress.Update((int)SEBDevice.CheckState.Error);
			}
			else
			{
				// calibration value lists
				double[] pH = { m_prop_pHCalibPoint1.Value.Value, m_prop_pHCalibPoint2.Value.Value };
				double[] tempCelsius = { m_prop_pHCalibPoint1Temp.Value.Value, m_prop_pHCalibPoint2Temp.Value.Value };
				int[] raw = { m_prop_pHCalibPoint1Raw.Value.Value, m_prop_pHCalibPoint2Raw.Value.Value };

				// check for the same pH value
				if (Math.Abs(pH[0] - pH[1]) < 1.0)
				{
					msg = String.Format(Resources.ErrorNeedsDifferentpHValue, pH[0], pH[1]);
					m_dev.AuditMessage(AuditLevel.Warning, msg);
					m_prop_CalibrationProgress.Update((int)SEBDevice.CheckState.Error);
				}
				else
				{
					// The board and factory offsets form the base that the user offset is measured
					// from, as in the one-point command.
					double boardOffset = m_boardOffset_mV * 0.001 /*[mV] to [volt]*/; //[volt]
					double factorySlope = 100.0; //[%] factory slope default
					if (m_offset_mV_factory.HasValue)
						boardOffset += 0.001 * (double)m_offset_mV_factory; //[volt]
					if (m_slope_factory.HasValue)
						factorySlope = m_slope_factory.Value; //[]

					// send info to audit log
					msg = Resources.InfopHTwoPointCalibration;
					msg = String.Format(msg, pH[0], tempCelsius[0], raw[0], pH[1], tempCelsius[1], raw[1]);
					m_dev.AuditMessage(AuditLevel.HardwareSettings | AuditLevel.PressureSwitch, msg);

					double offset; //[volt]
					double slope; //[]
					Calculate_Calibration_Parameters(pH, raw, tempCelsius, boardOffset, factorySlope, out offset, out slope); // calculation
					// limit check
					SEBDevice.CheckState slopeState = CheckSlopeLimitation(slope); // check slope limit
					SEBDevice.CheckState offsetState = CheckOffsetLimitation(offset); // check offset limit
					// The larger integer is the worse state on the typeStatus scale (OK 0, Warning
					// 1, Error 2), so an offset Warning with a slope OK gives Warning.
					int calibrationProgress = Math.Max((int)slopeState, (int)offsetState);
					m_prop_CalibrationProgress.Update(calibrationProgress);
					if (calibrationProgress != (int)SEBDevice.CheckState.Error)
					{
						// send command
						int minpH = (int)Math.Round(Math.Min(pH[0], pH[1]) * 100.0);
						int maxpH = (int)Math.Round(Math.Max(pH[0], pH[1]) * 100.0);
						// The offset in V × 1000000 matches the parser, which divides field 0 by
						// 1000 to get mV: 0.0025 V → 2500 → 2.5 mV. The slope goes in hundredths
						// of a %, as in the one-point command.
						msg = String.Format("{0},{1},{2},{3}", Math.Round(offset * 1000000), Math.Round(slope * 100.0), minpH, maxpH);
						m_driver.Main.TaskSend("CpSu", msg);
					}
				}
			}

			// reset the values
			m_prop_pHCalibPoint1Raw.Update(null);
			// Both points must be buffered again after this; the pH and temperature properties
			// keep their last values for display.
			m_prop_pHCalibPoint2Raw.Update(null);
			m_prop_pHCalibPoint1Status.Update(0); // NotAvailable
			m_prop_pHCalibPoint2Status.Update(0); // NotAvailable
		}
		#endregion

		#region Limitation check
		/// <summary>
		/// Builds the slope and offset structs with fixed defaults: slope limits 50–150 % with
		/// warnings at 80 and 110 %, and offset limits -200 to 200 mV with warnings at -60 and 60
		/// mV. Each limit property audits privilege in preflight and sends new values to the board
		/// in its set handler. Device values arrive later through InitializeLowerLimits and
		/// InitializeUpperLimits.
		/// </summary>
		private void InitLimitationCheck()
		{
			string unitSlope = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Percent);//"%"
			string unitOffset = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Volt_10pow_minus_3);//"mV"

			// slope types
			ITypeDouble typeInputLimitOffset = m_ddk.CreateDouble(50, 150, 3); // percent
			typeInputLimitOffset.Unit = unitSlope;
			// Lower slope bounds accept 50–100 % and upper ones 100–150 %, so a lower bound can
			// never be set above an upper one.
			ITypeInt typeIntLimitOffset = m_ddk.CreateInt(50, 100); // percent
			ITypeInt typeIntLimitOffsetUpper = m_ddk.CreateInt(100, 150);
			typeIntLimitOffset.Unit = unitSlope;
			typeIntLimitOffsetUpper.Unit = unitSlope;
			// offset types
			ITypeDouble typeInputLimitSlope = m_ddk.CreateDouble(-200, 200, 3); // mV
			// Lower offset bounds stay within -200 to -10 mV and upper ones within 10 to 200 mV,
			// so no bound can sit between -10 and 10 mV.
			ITypeInt typeIntLimitSlope = m_ddk.CreateInt(-200, -10); // mV
			ITypeInt typeIntLimitSlopeUpper = m_ddk.CreateInt(10, 200);
			typeInputLimitSlope.Unit = unitOffset;
			typeIntLimitSlope.Unit = unitOffset;
			typeIntLimitSlopeUpper.Unit = unitOffset;

			#region Slope
			m_struct_Slope = m_dev.CreateStruct("pHCalibSlope", Resources.hidpHCalibSlope);
			m_struct_Slope.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_SlopeValue = m_struct_Slope.CreateStandardProperty(StandardPropertyID.HelpChannel, typeInputLimitOffset);
			m_prop_SlopeValue.HelpText = Resources.hidpHCalibSlopeValue;
			// Read-only for users; in this class only InitializeUserCalibration and Cleanup update
			// it.
			m_prop_SlopeValue.Writeable = false;
			m_prop_SlopeValue.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_SlopeLowerLimit = m_struct_Slope.CreateStandardProperty(StandardPropertyID.LowerPerformanceLimit, typeIntLimitOffset);
			m_prop_SlopeLowerLimit.HelpText = Resources.hidSlopeLowerLimit;
			m_prop_SlopeLowerLimit.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_SlopeLowerLimit.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetLimitation);
			m_prop_SlopeLowerLimit.OnSetProperty += new SetPropertyEventHandler(OnSetSlopeLowerLimit);
			m_prop_SlopeLowerLimit.Update(50);
			m_prop_SlopeLowerWarning = m_struct_Slope.CreateStandardProperty(StandardPropertyID.LowerPerformanceWarning, typeIntLimitOffset);
			m_prop_SlopeLowerWarning.HelpText = Resources.hidSlopeLowerWarning;
			m_prop_SlopeLowerWarning.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_SlopeLowerWarning.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetLimitation);
			m_prop_SlopeLowerWarning.OnSetProperty += new SetPropertyEventHandler(OnSetSlopeLowerWarning);
			m_prop_SlopeLowerWarning.Update(80);
			m_prop_SlopeUpperLimit = m_struct_Slope.CreateStandardProperty(StandardPropertyID.UpperPerformanceLimit, typeIntLimitOffsetUpper);
			m_prop_SlopeUpperLimit.HelpText = Resources.hidSlopeUpperLimit;
			m_prop_SlopeUpperLimit.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_SlopeUpperLimit.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetLimitation);
			m_prop_SlopeUpperLimit.OnSetProperty += new SetPropertyEventHandler(OnSetSlopeUpperLimit);
			m_prop_SlopeUpperLimit.Update(150);
			m_prop_SlopeUpperWarning = m_struct_Slope.CreateStandardProperty(StandardPropertyID.UpperPerformanceWarning, typeIntLimitOffsetUpper);
			m_prop_SlopeUpperWarning.HelpText = Resources.hidSlopeUpperWarning;
			m_prop_SlopeUpperWarning.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_SlopeUpperWarning.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetLimitation);
			m_prop_SlopeUpperWarning.OnSetProperty += new SetPropertyEventHandler(OnSetSlopeUpperWarning);
			m_prop_SlopeUpperWarning.Update(110);
			// Reading or writing the struct itself resolves to its slope value.
			m_struct_Slope.DefaultSetProperty = m_prop_SlopeValue;
			m_struct_Slope.DefaultGetProperty = m_prop_SlopeValue;
			#endregion

			#region Offset
			m_struct_Offset = m_dev.CreateStruct("pHCalibOffset", Resources.hidpHCalibOffset);
			m_struct_Offset.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_OffsetValue = m_struct_Offset.CreateStandardProperty(StandardPropertyID.HelpChannel, typeInputLimitSlope);
			m_prop_OffsetValue.HelpText = Resources.hidpHCalibOffsetValue;
			m_prop_OffsetValue.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_OffsetValue.Writeable = false;
			m_prop_OffsetLowerLimit = m_struct_Offset.CreateStandardProperty(StandardPropertyID.LowerPerformanceLimit, typeIntLimitSlope);
			m_prop_OffsetLowerLimit.HelpText = Resources.hidOffsetLowerLimit;
			m_prop_OffsetLowerLimit.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_OffsetLowerLimit.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetLimitation);
			m_prop_OffsetLowerLimit.OnSetProperty += new SetPropertyEventHandler(OnSetOffsetLowerLimit);
			m_prop_OffsetLowerLimit.Update(-200);
			m_prop_OffsetLowerWarning = m_struct_Offset.CreateStandardProperty(StandardPropertyID.LowerPerformanceWarning, typeIntLimitSlope);
			m_prop_OffsetLowerWarning.HelpText = Resources.hidOffsetLowerWarning;
			m_prop_OffsetLowerWarning.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_OffsetLowerWarning.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetLimitation);
			m_prop_OffsetLowerWarning.OnSetProperty += new SetPropertyEventHandler(OnSetOffsetLowerWarning);
			m_prop_OffsetLowerWarning.Update(-60);
			m_prop_OffsetUpperLimit = m_struct_Offset.CreateStandardProperty(StandardPropertyID.UpperPerformanceLimit, typeIntLimitSlopeUpper);
			m_prop_OffsetUpperLimit.HelpText = Resources.hidOffsetUpperLimit;
			m_prop_OffsetUpperLimit.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_OffsetUpperLimit.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetLimitation);
			m_prop_OffsetUpperLimit.OnSetProperty += new SetPropertyEventHandler(OnSetOffsetUpperLimit);
			m_prop_OffsetUpperLimit.Update(200);
			m_prop_OffsetUpperWarning = m_struct_Offset.CreateStandardProperty(StandardPropertyID.UpperPerformanceWarning, typeIntLimitSlopeUpper);
			m_prop_OffsetUpperWarning.HelpText = Resources.hidOffsetUpperWarning;
			m_prop_OffsetUpperWarning.AuditLevel = AuditLevel.HardwareSettings | AuditLevel.PressureSwitch;
			m_prop_OffsetUpperWarning.OnPreflightSetProperty += new SetPropertyEventHandler(OnPreflightSetLimitation);
			m_prop_OffsetUpperWarning.OnSetProperty += new SetPropertyEventHandler(OnSetOffsetUpperWarning);
			m_prop_OffsetUpperWarning.Update(60);
			m_struct_Offset.DefaultSetProperty = m_prop_OffsetValue;
			m_struct_Offset.DefaultGetProperty = m_prop_OffsetValue;
			#endregion
		}

		/// <summary>
		/// Parses four comma fields (offset warning, offset limit, slope warning, slope limit) and
		/// updates only those that are present, so an empty field keeps the current value.
		/// </summary>
		internal void InitializeLowerLimits(string message)
		{
			int? warningOffset;
			int? limitOffset;
			int? warningSlope;
			int? limitSlope;
			ParseLimitation(message, out warningOffset, out limitOffset, out warningSlope, out limitSlope);
			// save values
			if (warningOffset.HasValue)
				m_prop_OffsetLowerWarning.Update(warningOffset);
			if (limitOffset.HasValue)
				m_prop_OffsetLowerLimit.Update(limitOffset);
			if (warningSlope.HasValue)
				m_prop_SlopeLowerWarning.Update(warningSlope);
			if (limitSlope.HasValue)
				m_prop_SlopeLowerLimit.Update(limitSlope);
		}

		/// <summary>
		/// Same field order as the lower limits, applied to the upper warning and limit properties.
		/// </summary>
		internal void InitializeUpperLimits(string message)
		{
			int? warningOffset;
			int? limitOffset;
			int? warningSlope;
			int? limitSlope;
			ParseLimitation(message, out warningOffset, out limitOffset, out warningSlope, out limitSlope);
			// save values
			if (warningOffset.HasValue)
				m_prop_OffsetUpperWarning.Update(warningOffset);
			if (limitOffset.HasValue)
				m_prop_OffsetUpperLimit.Update(limitOffset);
			if (warningSlope.HasValue)
				m_prop_SlopeUpperWarning.Update(warningSlope);
			if (limitSlope.HasValue)
				m_prop_SlopeUpperLimit.Update(limitSlope);
		}

		/// <summary>
		/// Writes an Error audit message when the user lacks the performance-limit privilege.
		/// </summary>
		private void OnPreflightSetLimitation(SetPropertyEventArgs e)
		{
			if (!e.RunContext.UserInfo.MayChangePerformanceLimit)
				m_dev.AuditMessage(AuditLevel.Error, Mivotor.VWD3000.Properties.Resources.privilege_performance_limits);
		}

		/// <summary>
		/// Each set handler sends one value at its position in the four-field layout that
		/// ParseLimitation reads: no leading comma for the offset warning, one for the offset
		/// limit, two for the slope warning, three for the slope limit. CpSlL carries lower bounds
		/// and CpSuL upper ones. A null new value throws ArgumentException.
		/// </summary>
		private void OnSetOffsetLowerLimit(SetPropertyEventArgs e)
		{
			SetIntPropertyEventArgs newValue = e as SetIntPropertyEventArgs;
			int offsetLimit = newValue.NewValue.HasValue ? newValue.NewValue.Value : throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
			// send offset limit to board
			m_sebDevice.MainDevice.TaskSend("CpSlL", "," + offsetLimit);
		}

		/// <summary>
		/// No leading comma, so the offset warning lands in field 0.
		/// </summary>
		private void OnSetOffsetLowerWarning(SetPropertyEventArgs e)
		{
			SetIntPropertyEventArgs newValue = e as SetIntPropertyEventArgs;
			int offsetWarning = newValue.NewValue.HasValue ? newValue.NewValue.Value : throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
			// send offset warning to board
			m_sebDevice.MainDevice.TaskSend("CpSlL", "" + offsetWarning);
		}

		/// <summary>
		/// One leading comma puts the upper offset limit in field 1 of CpSuL.
		/// </summary>
		private void OnSetOffsetUpperLimit(SetPropertyEventArgs e)
		{
			SetIntPropertyEventArgs newValue = e as SetIntPropertyEventArgs;
			int offsetLimit = newValue.NewValue.HasValue ? newValue.NewValue.Value : throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
			// send offset limit to board
			m_sebDevice.MainDevice.TaskSend("CpSuL", "," + offsetLimit);
		}

		private void OnSetOffsetUpperWarning(SetPropertyEventArgs e)
		{
			SetIntPropertyEventArgs newValue = e as SetIntPropertyEventArgs;
			int offsetWarning = newValue.NewValue.HasValue ? newValue.NewValue.Value : throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
			// send offset warning to board
			m_sebDevice.MainDevice.TaskSend("CpSuL", "" + offsetWarning);
		}

		/// <summary>
		/// Three commas put the slope limit in field 3.
		/// </summary>
		private void OnSetSlopeLowerLimit(SetPropertyEventArgs e)
		{
			SetIntPropertyEventArgs newValue = e as SetIntPropertyEventArgs;
			int slopelimit = newValue.NewValue.HasValue ? newValue.NewValue.Value : throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
			// send slope limit to board
			m_sebDevice.MainDevice.TaskSend("CpSlL", ",,," + slopelimit);
		}

		/// <summary>
		/// Two commas put the slope warning in field 2.
		/// </summary>
		private void OnSetSlopeLowerWarning(SetPropertyEventArgs e)
		{
			SetIntPropertyEventArgs newValue = e as SetIntPropertyEventArgs;
			int slopewarning = newValue.NewValue.HasValue ? newValue.NewValue.Value : throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
			// send slope warning to board
			m_sebDevice.MainDevice.TaskSend("CpSlL", ",," + slopewarning);
		}

		private void OnSetSlopeUpperLimit(SetPropertyEventArgs e)
		{
			SetIntPropertyEventArgs newValue = e as SetIntPropertyEventArgs;
			int slopelimit = newValue.NewValue.HasValue ? newValue.NewValue.Value : throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
			// send slope limit to board
			m_sebDevice.MainDevice.TaskSend("CpSuL", ",,," + slopelimit);
		}

		private void OnSetSlopeUpperWarning(SetPropertyEventArgs e)
		{
			SetIntPropertyEventArgs newValue = e as SetIntPropertyEventArgs;
			int slopewarning = newValue.NewValue.HasValue ? newValue.NewValue.Value : throw new ArgumentException(Mivotor.VWD3000.Properties.Resources.ae_internalError_expressionHasUndefinedValue);
			// send slope warning to board
			m_sebDevice.MainDevice.TaskSend("CpSuL", ",," + slopewarning);
		}

		#region Support methods
		/// <summary>
		/// Converts the offset to mV and tests the error limits before the warnings, each only when
		/// that bound is set; a value exactly on a bound counts as inside. For example, 70 mV with
		/// the defaults passes the ±200 mV limits but exceeds the 60 mV upper warning, so the
		/// result is Warning.
		/// </summary>
		internal SEBDevice.CheckState CheckOffsetLimitation(double offsetVolt)
		{
			SEBDevice.CheckState stateOffset = SEBDevice.CheckState.NotExecutedYet;
			string msg = String.Empty;
			string unitOffset = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Volt_10pow_minus_3);//"mV"
			double offsetMilliVolt = offsetVolt / 0.001; // [mV]
			// error check
			if (m_prop_OffsetLowerLimit.Value.HasValue && m_prop_OffsetLowerLimit.Value > offsetMilliVolt)
			{
				msg = Resources.ErrorOffsetRange;
				msg = String.Format(msg, offsetMilliVolt, unitOffset, m_prop_OffsetLowerLimit.Value, unitOffset, m_prop_OffsetUpperLimit.Value, unitOffset);
				m_dev.AuditMessage(AuditLevel.Warning, msg);
				stateOffset = SEBDevice.CheckState.Error;
			}
			else if (m_prop_OffsetUpperLimit.Value.HasValue && m_prop_OffsetUpperLimit.Value < offsetMilliVolt)
			{
				msg = Resources.ErrorOffsetRange;
				msg = String.Format(msg, offsetMilliVolt, unitOffset, m_prop_OffsetLowerLimit.Value, unitOffset, m_prop_OffsetUpperLimit.Value, unitOffset);
				m_dev.AuditMessage(AuditLevel.Warning, msg);
				stateOffset = SEBDevice.CheckState.Error;
			}
			// warning check
			else if (m_prop_OffsetLowerWarning.Value.HasValue && m_prop_OffsetLowerWarning.Value > offsetMilliVolt)
			{
				msg = Resources.WarningOffsetLower;
				msg = String.Format(msg, offsetMilliVolt, unitOffset, m_prop_OffsetLowerWarning.Value, unitOffset);
				m_dev.AuditMessage(AuditLevel.Error, msg);
				stateOffset = SEBDevice.CheckState.Warning;
			}
			else if (m_prop_OffsetUpperWarning.Value.HasValue && m_prop_OffsetUpperWarning.Value < offsetMilliVolt)
			{
				msg = Resources.WarningOffsetUpper;
				msg = String.Format(msg, offsetMilliVolt, unitOffset, m_prop_OffsetUpperWarning.Value, unitOffset);
				m_dev.AuditMessage(AuditLevel.Error, msg);
				stateOffset = SEBDevice.CheckState.Warning;
			}
			// not in range warning or error
			else
				stateOffset = SEBDevice.CheckState.OK;

			return stateOffset;
		}

		/// <summary>
		/// Same test order as the offset check: 112 % lies within 50–150 % but above the 110 %
		/// warning, giving Warning, and 45 % gives Error.
		/// </summary>
		internal SEBDevice.CheckState CheckSlopeLimitation(double slope)
		{
			SEBDevice.CheckState stateSlope = SEBDevice.CheckState.NotExecutedYet;
			string msg = String.Empty;
			string unitSlope = m_unitConv.PhysUnitName(UnitConversion.PhysUnitEnum.Percent);//"%"

			// error check
			if (m_prop_SlopeLowerLimit.Value.HasValue && m_prop_SlopeLowerLimit.Value > slope)
			{
				msg = Resources.ErrorSlopeRange;
				msg = String.Format(msg, slope, unitSlope, m_prop_SlopeLowerLimit.Value, unitSlope, m_prop_SlopeUpperLimit.Value, unitSlope);
				m_dev.AuditMessage(AuditLevel.Warning, msg);
				stateSlope = SEBDevice.CheckState.Error;
			}
			else if (m_prop_SlopeUpperLimit.Value.HasValue && m_prop_SlopeUpperLimit.Value < slope)
			{
				msg = Resources.ErrorSlopeRange;
				msg = String.Format(msg, slope, unitSlope, m_prop_SlopeLowerLimit.Value, unitSlope, m_prop_SlopeUpperLimit.Value, unitSlope);
				m_dev.AuditMessage(AuditLevel.Warning, msg);
				stateSlope = SEBDevice.CheckState.Error;
			}
			// warning check
			else if (m_prop_SlopeLowerWarning.Value.HasValue && m_prop_SlopeLowerWarning.Value > slope)
			{
				msg = Resources.WarningSlopeLower;
				msg = String.Format(msg, slope, unitSlope, m_prop_SlopeLowerWarning.Value, unitSlope);
				m_dev.AuditMessage(AuditLevel.Error, msg);
				stateSlope = SEBDevice.CheckState.Warning;
			}
			else if (m_prop_SlopeUpperWarning.Value.HasValue && m_prop_SlopeUpperWarning.Value < slope)
			{
				msg = Resources.WarningSlopeUpper;
				msg = String.Format(msg, slope, unitSlope, m_prop_SlopeUpperWarning.Value, unitSlope);
				m_dev.AuditMessage(AuditLevel.Error, msg);
				stateSlope = SEBDevice.CheckState.Warning;
			}
			// not in range warning or error
			else
				stateSlope = SEBDevice.CheckState.OK;

			return stateSlope;
		}
		#endregion
		#endregion

		#region Parsing
		private void ParsepHCalibration(string message, out double? offset/*[mV]*/, out double? slope/*[%]*/, out string date, out int? valid)
		{
			offset = null;
			slope = null;
			date = String.Empty;
			valid = null;
			if (!String.IsNullOrEmpty(message))
			{
				String[] parameterArray = message.Split(',');
				int? temp;
				// Each field comes back as a nullable int, and a value that is not present leaves
				// that output null.
				temp = SEBDevice.ParseInt32FromParameterArray(parameterArray, 0);
				if (temp.HasValue)
					offset = temp.Value / 1000.0; //mV

				temp = SEBDevice.ParseInt32FromParameterArray(parameterArray, 1);
				if (temp.HasValue)
					slope = temp.Value / 100.0; //%

				// A field 2 of "*" or "-" means no date; a date that ParseTimeT cannot read is
				// ignored, leaving the date empty.
				if (parameterArray.Length > 2 && (parameterArray[2] != "*" && parameterArray[2] != "-"))
				{
					try
					{
						date = VWD3000_Main.ParseTimeT(parameterArray[2]);
					}
					catch (Exception) { }
				}

				temp = SEBDevice.ParseInt32FromParameterArray(parameterArray, 3);
				if (temp.HasValue)
					valid = temp.Value;
			}
		}

		private void ParsepHUserCalibration(string message, out double? offset,out double? slope, out double? pHLower, out double? pHUpper, out string date, out int? valid)
		{
			offset = null;
			slope = null;
			pHLower = null;
			pHUpper = null;
			date = String.Empty;
			valid = null;
			if (!String.IsNullOrEmpty(message))
			{
				String[] parameterArray = message.Split(',');
				int? temp;
				temp = SEBDevice.ParseInt32FromParameterArray(parameterArray, 0);
				if (temp.HasValue)
					offset = temp.Value / 1000.0; //mV
				temp = SEBDevice.ParseInt32FromParameterArray(parameterArray, 1);
				if (temp.HasValue)
					slope = temp.Value / 100.0; //%
				// pH values arrive in hundredths, so 400 becomes 4.00.
				temp = SEBDevice.ParseInt32FromParameterArray(parameterArray, 2);
				if (temp.HasValue)
					pHLower = temp.Value / 100.0; //pH
				temp = SEBDevice.ParseInt32FromParameterArray(parameterArray, 3);
				if (temp.HasValue)
					pHUpper = temp.Value / 100.0; //pH

				// Same date rule as the factory string, but read from field 4.
				if (parameterArray.Length > 4 && (parameterArray[4] != "*" && parameterArray[4] != "-"))
				{
					try
					{
						date = VWD3000_Main.ParseTimeT(parameterArray[4]);
					}
					catch (Exception) { }
				}

				temp = SEBDevice.ParseInt32FromParameterArray(parameterArray, 5);
				if (temp.HasValue)
					valid = temp.Value;
			}
		}

		/// <summary>
		/// Fields are passed through as integers with no scaling; an empty message leaves all four
		/// outputs null.
		/// </summary>
		private void ParseLimitation(string message, out int? warningOffset, out int? limitOffset, out int? warningSlope, out int? limitSlope)
		{
			warningOffset = null;
			limitOffset = null;
			warningSlope = null;
			limitSlope = null;
			if (!String.IsNullOrEmpty(message))
			{
				String[] parameterArray = message.Split(',');
				warningOffset = SEBDevice.ParseInt32FromParameterArray(parameterArray, 0);
				limitOffset = SEBDevice.ParseInt32FromParameterArray(parameterArray, 1);
				warningSlope = SEBDevice.ParseInt32FromParameterArray(parameterArray, 2);
				limitSlope = SEBDevice.ParseInt32FromParameterArray(parameterArray, 3);
			}
		}
		#endregion

		#region Mathematical support methods
		/// <summary>
		/// Offsets add in volts and slopes multiply as fractions of PERFECT_SLOPE_VOLT. Board 1.5
		/// mV, factory -2 mV and user 3 mV give 0.0025 V; factory 98 % and user 102 % give 0.9996 ×
		/// 0.05916 ≈ 0.05914 V. A null term is skipped, which acts as 0 mV or 100 %.
		/// </summary>
		private void CumulateEquationParts()
		{
			//board offset
			m_cumulativeOffset_Volt = 0.001 * m_boardOffset_mV;

			//offsets
			if (m_offset_mV_factory != null)
				m_cumulativeOffset_Volt += 0.001 * (double)m_offset_mV_factory;
			// User values come from the struct properties, so InitializeUserCalibration must
			// update them before calling this.
			if (m_prop_OffsetValue.Value != null)
				m_cumulativeOffset_Volt += 0.001 * (double)m_prop_OffsetValue.Value;

			//slopes
			m_cumulativeSlope_Volt = 1;
			if (m_slope_factory != null)
				m_cumulativeSlope_Volt *= (double)m_slope_factory / 100.0;
			if(m_prop_SlopeValue.Value != null)
				m_cumulativeSlope_Volt *= (double)m_prop_SlopeValue.Value / 100.0;
			m_cumulativeSlope_Volt *= PERFECT_SLOPE_VOLT;
		}
		#endregion
		#endregion

		#region Public properties
		/// <summary>
		/// Empty after SavepHValue, otherwise the text from SaveErrorMessage; null until either of
		/// them has run.
		/// </summary>
		public string LastError { get { return m_lastError; } }

		/// <summary>
		/// Calibrated means one or two points calibration.
		/// </summary>
		internal bool Calibrated
		{
			// True only when the last parsed user calibration status is positive; a null status
			// counts as not calibrated.
			get
			{
				if (m_prop_lastCalibrationStatus.Value.HasValue)
					return (m_prop_lastCalibrationStatus.Value.Value > 0);
				else
					return false;
			}
		}
		#endregion
	}
}
