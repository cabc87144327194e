/*
 * Builds a Chromeleon DDK device for the sensor expansion board, with optional pH, conductivity
 * and two temperature channels, and turns the board's replies into calibration state and channel
 * data. Text replies come in through HandleTextModeResponse. They are split at the first '=' or
 * '!' and routed by command name to the calculation objects, which hold calibrations, limits and
 * sensor constants. A raw display reply is turned into values that are written back to the board
 * as a display string. Binary frames go through HandleBinaryResponse, which decodes the counts and
 * works out the temperatures first, so pH and conductivity can use them as the compensation
 * temperature before results or abort notices go to the running channels. The two compensation
 * flags are set from board replies, cleared on Connect, and checked during preflight.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using CmHelpers;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Resources = Mivotor.VWD3000.SensorExpansionBoard.Resources;


namespace Mivotor.VWD3000 {
	internal class SEBDevice {
		#region Constants

		internal const double PERCENT_100                   =     100;
		internal const double CONVERSION_FROM_KILO          =   1000;
		internal const double CONVERSION_FROM_MILLI         =      0.001;
		internal const double CONVERSION_FROM_MICRO         =      0.000001;
		internal const double GAIN                          =      1;
		internal const int    RESOLUTION                    = 8388608; //2^23
		internal const int    MIN_LIMIT                     = int.MinValue;  //-2147483648
		internal const double MIN_TEMP_CELSIUS              = -30;
		internal const double MAX_TEMP_CELSIUS              = 120;
		internal const double MIN_COND_MILLISIEMENSPERCM    = 0;
		internal const double MAX_COND_MILLISIEMENSPERCM    = 1500;
		internal const double MIN_PH                        = 0;
		internal const double MAX_PH                        = 14;
		internal const double KELVIN                        = 273.15;
		/// <summary>
		/// 298.15 K. This is the default reference temperature for pH and conductivity whenever
		/// compensation is off or the measured temperature is missing.
		/// </summary>
		internal const double REF_TEMP                      = KELVIN + 25;              //don't change
		internal const double RECIPROCAL_REF_TEMP           = 1.0/REF_TEMP;             //don't change

		internal enum TemperatureSensorType
		{
			Temp_pH = 0,
			Temp_Cond = 1
		}

		internal enum CheckState {
			NotExecutedYet = -1,
			OK = 0,
			Warning = 1,
			Error = 2
		}

		/// <summary>
		/// The availability bits are tested against the flags byte of a binary frame (byte 28).
		/// </summary>
		internal enum DataPackageFlags {
			FLAG_PH_AVAILABLE = 1,
			FLAG_PH_NTC_AVAILABLE = 1 << 1,
			FLAG_COND_AVAILABLE =  1 << 2,
			FLAG_COND_NTC_AVAILABLE = 1 << 3,
			FLAG_OVERLOAD_PH = 1 << 8,
			FLAG_OVERLOAD_COND = 1 << 9,
			FLAG_GAIN_SWITCH = 1 << 10
		}

		internal enum CalibrationPointStatus {
			NotAvailable = 0,
			Available = 1,
			Error = 2
		}

		internal enum LastCondCalibrationType {
			Unknown = 0,
			User1Point = 1,
			User2Point = 2,
			Factory1Point = 3,
			Factory2Point = 4
		}

		//Terminal Commands
		internal const string SEB_Available             = "#239";
		internal const string PH_NTC_FactoryCalibration = "CpTf";
		internal const string PH_NTC_Calibration        = "CpTu";
		internal const string COND_NTC_FactoryCalibration = "CcTf";
		internal const string COND_NTC_Calibration      = "CcTu";
		internal const string BOARD_FactoryCalibration  = "CBBf";

		internal const string INFO_SEB                  = "WID";

		internal const string PH_FactoryCalibration     = "CpSf";
		internal const string PH_Calibration            = "CpSu";
		internal const string PH_TEMP_COMP              = "SpTC";

		internal const string COND_REF_TEMP             = "ScTr";
		internal const string COND_REF_TEMP_COMP        = "ScTC";
		internal const string COND_CALIBRATION          = "CcSu";
		internal const string COND_CALIBRATION_COMMENT  = "CcSc";
		internal const string COND_FACTORY_CALIBRATION  = "CcSf";
		internal const string SEB_DISPLAY               = "SDP";
		internal const string SEB_DISPLAY_SET           = "SDisp";
		internal const string SEB_OPTIME                = "WCnt";
		internal const string SEB_DISPLAY_ENABLE        = "SDEn";
		internal const string SEB_PH_LOWER_LIMITS       = "CpSlL";
		internal const string SEB_PH_UPPER_LIMITS       = "CpSuL";

		internal const string COND_CALIBRATION_FUNCTION = "CcSF";
		internal const string SEB_COND_LOWER_LIMITS     = "CcSlL";
		internal const string SEB_COND_UPPER_LIMITS     = "CcSuL";

		internal const string SEB_PH_RESPONSETIME       = "SpRT";
		internal const string SEB_COND_RESPONSETIME     = "ScRT";
		internal const string SEB_ConvMode              = "SConv";
		internal const string SEB_Calibrate             = "SCal";
		internal const string SEB_Cond_FastSettle       = "SFS";
		internal const string SEB_Cond_Enable           = "Scsw";
		internal const string SEB_Cond_Gain             = "SGain";
		internal const string SEB_SetToDefault          = "SFDef";

		internal const string FIRMWARE                  = "#255";

		/// <summary>
		/// Bits summed into the last field of the display string. For example, pH compensation
		/// selected and done gives 1 + 4 = 5.
		/// </summary>
		internal const int PH_TC_SELECTED               = 1;
		internal const int COND_TC_SELECTED             = 2;
		internal const int PH_TC_DONE                   = 4;
		internal const int COND_TC_DONE                 = 8;
		#endregion

		#region fields
		Driver m_driver;
		IDDK m_ddk;
		IDevice m_dev;
		VWD3000_Main m_mainDevice;

		SEBTemperatureChannel m_tempChannelpH;
		SEBTemperatureChannel m_tempChannelCond;
		SEBTemperatureCalculation m_tempCalculationpH;
		SEBTemperatureCalculation m_tempCalculationCond;
		SEBConductivityCalculation m_condCalculation;
		SEBpHChannel m_pHChannel;
		SEBConductivityChannel m_condChannel;
		SEBpHCalculation m_PhCalculation;
		BoardCalibration m_boardCalibration;

		BoardInfo m_boardInfo;

		IIntProperty m_prop_pHTempCompensation;
		private bool m_needspHTempCompensation;
		private bool m_needsCondTempCompensation;

		/// <summary>
		/// Counts how often each message text was sent through OutputLimitedAuditMessage.
		/// ResetAuditMessageCount clears it.
		/// </summary>
		private Dictionary<string, int> m_dataPackageAudittrail
			= new Dictionary<string, int>();

		/// <summary>
		/// Four writable doubles. Their setter only writes the new value back to the property
		/// itself.
		/// </summary>
		IDoubleProperty m_prop_GenericDouble1;
		IDoubleProperty m_prop_GenericDouble2;
		IDoubleProperty m_prop_GenericDouble3;
		IDoubleProperty m_prop_GenericDouble4;
		#endregion

		#region Constructor

		/// <summary>
		///	Creates the SEB device, its enabled channels and its properties.
		/// </summary>
		/// <param name="driver">The driver.</param>
		/// <param name="ddk">The DDK object used to create childs.</param>
		public SEBDevice(Driver driver, IDDK ddk) {
			m_driver = driver;
			m_mainDevice = driver.Main;
			m_ddk = ddk;

			// The device name comes from the configuration key "seb". The device is owned by the
			// main detector device, so its properties appear under it.
			m_dev = m_ddk.CreateDevice(m_driver.Cfg.DeviceName("seb"),
					Properties.Resources.hidSEB);
			m_dev.SetOwner(m_mainDevice.Device);
			m_dev.OnPreflightEnd += new PreflightEventHandler(OnPreflightEnd);

			m_boardInfo = new BoardInfo(ddk, m_dev);
			m_boardCalibration = new BoardCalibration(ddk, m_dev);

			String physUnit = String.Empty;
			UnitConversion uc = new UnitConversion();

			// Each channel is created only when enabled in the configuration, so these fields may
			// stay null. Later code guards them with null checks, or with acquisition flags that
			// are false for a null channel.
			if (m_driver.Cfg.IsDeviceEnabled("pHSensor_temp")) {
				m_tempChannelpH = new SEBTemperatureChannel(m_driver);
				m_tempChannelpH.Create(ddk, this,
						m_driver.Cfg.DeviceName("pHSensor_temp"),
						Resources.hidpHSensorTemperature,
						true);
			}

			if (m_driver.Cfg.IsDeviceEnabled("pH")) {
				m_pHChannel = new SEBpHChannel(m_driver);
				m_driver.Cfg.SignalUnit("pH",
						uc.PhysUnitName(UnitConversion.PhysUnitEnum.PH));
				m_pHChannel.Create(ddk, this,
						m_driver.Cfg.DeviceName("pH"),
						Resources.hidpHSensor);
			}

			if (m_driver.Cfg.IsDeviceEnabled("CondSensor_temp")) {
				m_tempChannelCond = new SEBTemperatureChannel(m_driver);
				m_tempChannelCond.Create(ddk, this,
						m_driver.Cfg.DeviceName("CondSensor_temp"),
						Resources.hidCondSensorTemperature,
						false);
			}

			if (m_driver.Cfg.IsDeviceEnabled("Cond")) {
				m_condChannel = new SEBConductivityChannel(m_driver);
				m_driver.Cfg.SignalUnit("Cond",
						uc.PhysUnitName(UnitConversion.PhysUnitEnum.UP_SIEMPERC));
				m_condChannel.Create(ddk, this,
						m_driver.Cfg.DeviceName("Cond"),
						Resources.hidCondSensor);
			}

			// The calculation objects are always created, even when no channel is enabled. The
			// reply parsing and HandleRawDataValues call them without null checks.
			m_PhCalculation = new SEBpHCalculation(ddk, m_dev, m_driver, this);

			// Only the named values 0 and 2 can be chosen, although the range is 0..2.
			ITypeInt tp = m_ddk.CreateInt(0, 2);
			tp.AddNamedValue("Never", 0);
			tp.AddNamedValue("Always", 2);
			tp.NamedValuesOnly = true;

			m_prop_pHTempCompensation = m_dev.CreateProperty("" +
					"pHTempCompensation",
					Resources.hidpHTempCompensation, tp);
			m_prop_pHTempCompensation.AuditLevel = AuditLevel.Custom;
			// Writing the property sends the value to the board; see the handler below.
			m_prop_pHTempCompensation.Writeable = true;
			m_prop_pHTempCompensation.OnSetProperty +=
					new SetPropertyEventHandler(
					m_prop_pHTempCompensation_OnSetProperty);

			m_condCalculation = new SEBConductivityCalculation(
					ddk, m_dev, m_driver, this);

			m_tempCalculationpH = new SEBTemperatureCalculation(ddk,
					m_dev, m_driver, this,
					TemperatureSensorType.Temp_pH);
			m_tempCalculationCond = new SEBTemperatureCalculation(ddk,
					m_dev, m_driver, this,
					TemperatureSensorType.Temp_Cond);

			// One full-range double type is shared by all four generic properties.
			ITypeDouble titp2 = m_ddk.CreateDouble(Double.MinValue,
					Double.MaxValue, 3);
			m_prop_GenericDouble1 = m_dev.CreateProperty(
					"" + "GenericDouble1", Resources.hidGenericDouble, titp2);
			m_prop_GenericDouble1.AuditLevel = AuditLevel.Debug3;
			m_prop_GenericDouble1.Writeable = true;
			m_prop_GenericDouble1.OnSetProperty +=
					new SetPropertyEventHandler(m_prop_GenericDouble_OnSetProperty);

			m_prop_GenericDouble2 = m_dev.CreateProperty(
					"" + "GenericDouble2", Resources.hidGenericDouble, titp2);
			m_prop_GenericDouble2.AuditLevel = AuditLevel.Debug3;
			m_prop_GenericDouble2.Writeable = true;
			m_prop_GenericDouble2.OnSetProperty +=
					new SetPropertyEventHandler(m_prop_GenericDouble_OnSetProperty);

			m_prop_GenericDouble3 = m_dev.CreateProperty(
					"" + "GenericDouble3", Resources.hidGenericDouble, titp2);
			m_prop_GenericDouble3.AuditLevel = AuditLevel.Debug3;
			m_prop_GenericDouble3.Writeable = true;
			m_prop_GenericDouble3.OnSetProperty +=
					new SetPropertyEventHandler(m_prop_GenericDouble_OnSetProperty);

			m_prop_GenericDouble4 = m_dev.CreateProperty(
					"" + "GenericDouble4", Resources.hidGenericDouble, titp2);
			m_prop_GenericDouble4.AuditLevel = AuditLevel.Debug3;
			m_prop_GenericDouble4.Writeable = true;
			m_prop_GenericDouble4.OnSetProperty +=
					new SetPropertyEventHandler(m_prop_GenericDouble_OnSetProperty);
		}


		/// <summary>
		/// Works on local copies of the compensation flags. A program step that turns compensation
		/// on affects only this check, not the stored state.
		/// </summary>
		void OnPreflightEnd(PreflightEventArgs args) {
			bool needspHTempCompensation = m_needspHTempCompensation;
			bool needsCondTempCompensation = m_needsCondTempCompensation;
			bool pHAquired = false;
			bool CondAquired = false;

			// Only ready checks and pre-execution checks scan the program.
			if (args.RunContext.IsReadyCheck
					|| args.RunContext.IsPreExecCheck) {
				//search for pHTempCompensation in program
				foreach (IProgramStep step in args.RunContext.ProgramSteps) {
					ICommandStep cmdStep = step as ICommandStep;
					IPropertyAssignmentStep propStep = step as IPropertyAssignmentStep;
					if (cmdStep != null && cmdStep.Command != null
							&& cmdStep.Command.Device != null) {
						// An AcqOn command counts as acquisition only when its device name matches
						// the configured pH or Cond device name.
						if (cmdStep.Command.Device.Name ==
								m_driver.Cfg.DeviceName("pH")
								&& cmdStep.Command.Name == "AcqOn") {
							pHAquired = true;
						}
						if (cmdStep.Command.Device.Name ==
								m_driver.Cfg.DeviceName("Cond")
								&& cmdStep.Command.Name == "AcqOn") {
							CondAquired = true;
						}
					}

					if (propStep != null && propStep.Property != null) {

						if (propStep.Property.Name ==
								"pHTempCompensation") {
							IIntPropertyValue propValue =
									propStep.Value as IIntPropertyValue;
							if (propValue != null
									&& propValue.Value != null) {
								if (propValue.Value.Value > 0) {
									needspHTempCompensation = true;
								}
							}
						}
						if (propStep.Property.Name ==
								"CondTempCompensation") {
							IDoublePropertyValue propValue =
									propStep.Value as IDoublePropertyValue;
							if (propValue != null
									&& propValue.Value != null) {
								if (propValue.Value.Value != 0) {
									needsCondTempCompensation = true;
								}
							}
						}
					}
				}

				//If it was found output an error otherwise nothing happens
				if (pHAquired) {
					if (needspHTempCompensation) {
						string error = m_tempCalculationpH.LastError;
						if (!String.IsNullOrEmpty(error)) {
							error = string.Format(
									Resources.ErrorpHTempCompensation,
									error);
							m_dev.AuditMessage(AuditLevel.Error, error);
						}
					}
				}
				if (CondAquired) {
					if (needsCondTempCompensation) {
						string error = m_tempCalculationCond.LastError;
						if (!String.IsNullOrEmpty(error)) {
							error = string.Format(
									Resources.ErrorCondTempCompensation,
									error);
							m_dev.AuditMessage(AuditLevel.Error, error);
						}
					}
				}
			}
		}


		/// <summary>
		/// Sends "SpTC=&lt;value&gt;" to the board and does not update the property here. The
		/// property is updated when a PH_TEMP_COMP reply is parsed in ParseAndUpdateProperties.
		/// </summary>
		void m_prop_pHTempCompensation_OnSetProperty(SetPropertyEventArgs args) {
			SetIntPropertyEventArgs argsTemp = args as SetIntPropertyEventArgs;
			int temperatureCompensation;

			// An undefined program expression arrives as a null value. It is rejected before the
			// cast, which would otherwise throw.
			if (argsTemp.NewValue == null) {
				throw new System.ArgumentException(
						Properties.Resources.ae_internalError_expressionHasUndefinedValue);
			}

			temperatureCompensation = (int)argsTemp.NewValue;
			m_mainDevice.TaskSend("SpTC=" + temperatureCompensation);
		}

		/// <summary>
		/// One handler serves all four generic properties. It finds which one was set through
		/// args.Property and echoes the new value into it.
		/// </summary>
		void m_prop_GenericDouble_OnSetProperty(SetPropertyEventArgs args) {
			SetDoublePropertyEventArgs propArgs = args as
					SetDoublePropertyEventArgs;
			IDoubleProperty property = args.Property as IDoubleProperty;
			double value;

			if (propArgs.NewValue == null || property == null) {
				throw new System.ArgumentException(
						Properties.Resources.ae_internalError_expressionHasUndefinedValue);
			}

			value = (double)propArgs.NewValue;
			property.Update(value);
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Called from Main Profile on Connect
		///  - Propagates request to SEBTemperatureChannel.
		/// </summary>
		internal void Connect() {
			// Clears the calculation state and both compensation flags, so values from a previous
			// session do not apply until the board reports them again.
			m_tempCalculationpH.Cleanup();
			m_tempCalculationCond.Cleanup();
			m_PhCalculation.Cleanup();
			m_condCalculation.Cleanup();
			m_needsCondTempCompensation = false;
			m_needspHTempCompensation = false;

			if (m_tempChannelpH != null) {
				m_tempChannelpH.Connect();
			}

			if (m_tempChannelCond != null) {
				m_tempChannelCond.Connect();
			}

			if (m_pHChannel != null) {
				m_pHChannel.Connect();
			}

			if (m_condChannel != null) {
				m_condChannel.Connect();
			}
		}



		/// <summary>
		/// Called from Main Profile on Disconnect
		///  - Propagates request to the channels.
		/// </summary>
		internal void Disconnect() {

			if (m_tempChannelpH != null) {
				m_tempChannelpH.Disconnect();
			}

			if (m_tempChannelCond != null) {
				m_tempChannelCond.Disconnect();
			}

			if (m_pHChannel != null) {
				m_pHChannel.Disconnect();
			}

			if (m_condChannel != null) {
				m_condChannel.Disconnect();
			}
		}

		/// <summary>
		/// Handles a display reply, which holds five comma fields: pH counts, pH NTC counts,
		/// conductivity counts, conductivity NTC counts and gain index. "*" or "-" marks a missing
		/// field. Results are saved into the calculation objects and summed up in a string sent
		/// back with SEB_DISPLAY_SET. For example, pH 7.03, 0.0015 S and flags 5 give "703,1500,5".
		/// A missing pH gives "*" and a missing conductivity gives "-".
		/// </summary>
		internal void HandleRawDataValues(String message) {
			int? pHRaw = null;
			int? pH_NTC_raw = null;
			int? Cond_raw = null;
			int? Cond_NTC_raw = null;
			int? Cond_gain_index = null;

			ParseMesurementValues(message,
					out pHRaw, out pH_NTC_raw,
					out Cond_raw, out Cond_NTC_raw, out Cond_gain_index);

			double? temp_pH_Kelvin = null;
			bool pHTempSuccess = false;
			bool CondTempSuccess = false;

			double? temp_Cond_Kelvin = null;

			String output = string.Empty;
			string calculationError;

			// A count equal to int.MinValue fails the strict comparison. It is handled like a
			// missing value and reported with the overload message.
			if (pH_NTC_raw.HasValue
					&& pH_NTC_raw.Value > MIN_LIMIT) {
				temp_pH_Kelvin =
						m_tempCalculationpH.Calculate_Temperature_Kelvin(
						pH_NTC_raw.Value,
						out calculationError);
				if (temp_pH_Kelvin.HasValue) {
					pHTempSuccess = true;
					m_tempCalculationpH.SaveTemperature(pH_NTC_raw.Value,
							temp_pH_Kelvin.Value);
				} else {
					m_tempCalculationpH.SaveErrorMessage(calculationError);
				}
			} else {
				m_tempCalculationpH.SaveErrorMessage(
						Resources.ErrorpHNTCOverload);
			}

			if (Cond_NTC_raw.HasValue
					&& Cond_NTC_raw.Value > MIN_LIMIT) {
				temp_Cond_Kelvin =
						m_tempCalculationCond.Calculate_Temperature_Kelvin(
						Cond_NTC_raw.Value,
						out calculationError);
				if (temp_Cond_Kelvin.HasValue) {
					CondTempSuccess = true;
					m_tempCalculationCond.SaveTemperature(Cond_NTC_raw.Value,
							temp_Cond_Kelvin.Value);
				} else {
					m_tempCalculationCond.SaveErrorMessage(calculationError);
				}
			} else {
				m_tempCalculationCond.SaveErrorMessage(
						Resources.ErrorCondNTCOverload);
			}

			double pHReferenceTemperature;
			if (pHRaw.HasValue
					&& pHRaw.Value > MIN_LIMIT) {
				// The measured temperature replaces 298.15 K only when compensation is on and the
				// temperature was computed. Otherwise the default is used without an error.
				pHReferenceTemperature = REF_TEMP;
				if (m_needspHTempCompensation) {
					if (pHTempSuccess) {
						pHReferenceTemperature = temp_pH_Kelvin.Value;
					}
				}

				double? pH;
				pH = m_PhCalculation.Calculate_pH(pHRaw.Value,
						pHReferenceTemperature, out calculationError);

				if (pH.HasValue) {
					// pH is scaled by 100 and rounded, so 7.034 becomes 703.
					output += Math.Round(pH.Value * PERCENT_100);

					m_PhCalculation.SavepHValue(pHRaw.Value, pH.Value,
							temp_pH_Kelvin);
				} else {
					output += "*";
					m_PhCalculation.SaveErrorMessage(calculationError);
				}
			} else {
				output += "*";
				m_PhCalculation.SaveErrorMessage(Resources.ErrorpHOverload);
			}

			double conductivityReferenceTemperature;

			if (Cond_raw.HasValue && Cond_gain_index.HasValue
					&& Cond_raw.Value > MIN_LIMIT) {
				conductivityReferenceTemperature = REF_TEMP;
				if (m_needsCondTempCompensation) {
					if (CondTempSuccess) {
						conductivityReferenceTemperature =
								temp_Cond_Kelvin.Value;
					}
				}

				// Bit 64 of the gain index selects scaling by the board's Vac factor, and the low
				// five bits (& 31) give the gain. For example, an index of 66 scales by Vac and
				// uses gain 2.
				double factory_gain_scale = 1.0;
				if ((Cond_gain_index.Value & 64) == 64) {
					factory_gain_scale = m_boardCalibration.Vac;
				}
				int conductivity_raw =
						(int)Math.Round(factory_gain_scale * Cond_raw.Value);
				int conductivity_gain = Cond_gain_index.Value & 31;

				string clipMessage = string.Empty;
				double? conductivity_S;
				double conductivity_microS;

				conductivity_S = m_condCalculation.CalculateConductivity(
						conductivity_raw,
						conductivity_gain,
						conductivityReferenceTemperature,
						out conductivity_microS,
						out calculationError, out clipMessage
				);
				if (conductivity_S.HasValue) {
					m_condCalculation.SaveConductivity(conductivity_microS,
							conductivity_S.Value,
							conductivityReferenceTemperature);

					// The clip message is saved as a warning even after a successful calculation,
					// and it may be empty.
					m_condCalculation.SaveWarningMessage(clipMessage);

					output += "," + Math.Round(conductivity_S.Value
							* 1.0E6);
				} else {
					output += ",-";
					m_condCalculation.SaveErrorMessage(calculationError);
				}
			} else {
				output += ",-";
				m_condCalculation.SaveErrorMessage(Resources.ErrorCondOverload);
			}

			int flags = 0;
			if (m_needspHTempCompensation) {
				flags += PH_TC_SELECTED;
			}
			if (m_needsCondTempCompensation) {
				flags += COND_TC_SELECTED;
			}
			if (m_needspHTempCompensation) {
				if (pHTempSuccess) {
					flags += PH_TC_DONE;
				}
			}
			if (m_needsCondTempCompensation) {
				if (CondTempSuccess) {
					flags += COND_TC_DONE;
				}
			}
			output += "," + flags;

			if (!String.IsNullOrEmpty(output)) {
				// A NullReferenceException from TaskSend is swallowed, so the display update is
				// skipped. Any other exception propagates.
				try {
					m_mainDevice.TaskSend(SEB_DISPLAY_SET, output);
				} catch (NullReferenceException) {
				} catch (Exception e) {
					throw e;
				}
			}
		}

		/// <summary>
		/// Decodes a binary frame, which needs at least 29 bytes. Bytes 5-8 hold the frame time in
		/// ms. Bytes 9-12, 13-16, 17-20 and 21-24 hold pH, pH NTC, conductivity and conductivity
		/// NTC counts, all big-endian. Bytes 25-28 are gain, gain flags, conductivity status and
		/// data flags. For example, bytes 00 00 03 E8 give 1000 ms.
		/// </summary>
		internal void HandleBinaryResponse(byte[] response,
				int demoOffsetMs) {
			int frameTime = response[5] * 256 * 256 * 256
					+ response[6] * 256 * 256
					+ response[7] * 256 + response[8];

			Trace.WriteLine(string.Format(
					"Date: {0:hh.mm.ss,ffff} FrameTime: {1}s",
					DateTime.Now, frameTime / CONVERSION_FROM_KILO));

			// The demo offset is added after the trace, so the trace shows the device's own frame
			// time.
			frameTime = frameTime + demoOffsetMs; //add demo offset in ms

			// With C#'s default unchecked arithmetic, a leading byte of 0x80 or more wraps to a
			// negative int. So FF FF FF FF decodes to -1, which the range checks below then treat
			// as out of range.
			int PH_Signal_Counts = response[9] * 256 * 256 * 256
					+ response[10] * 256 * 256
					+ response[11] * 256 + response[12];

			int PH_NTC_Counts = response[13] * 256 * 256 * 256
					+ response[14] * 256 * 256
					+ response[15] * 256 + response[16];

			int CL_Counts = response[17] * 256 * 256 * 256
					+ response[18] * 256 * 256
					+ response[19] * 256 + response[20];

			int CL_NTC_Counts = response[21] * 256 * 256 * 256
					+ response[22] * 256 * 256
					+ response[23] * 256 + response[24];

			int gain = response[25];

			int gainFlags = response[26];

			double factory_gain_scale = 1.0;
			// Bit 2 of the gain flags selects Vac scaling. Bit 64 of the gain index plays this
			// role in the text path.
			if ((gainFlags & 2) == 2) {
				factory_gain_scale = m_boardCalibration.Vac;
			}

			int condStatus = response[27];

			int dataPackageFlags = response[28];

			double? Temp_ph_Kelvin = null;
			bool pHTempSuccess = false;
			bool CondTempSuccess = false;

			double? Temp_Cond_Kelvin = null;

			bool pHAcquisitionRunning = m_pHChannel != null &&
					m_pHChannel.IsAcquisitionRunning();
			bool CondAcquisitionRunning = m_condChannel != null &&
					m_condChannel.IsAcquisitionRunning();
			bool pHTempAcquisitionRunning = m_tempChannelpH != null &&
					m_tempChannelpH.IsAcquisitionRunning();
			// The pH temperature is also computed when only the pH channel runs with compensation,
			// so a reference temperature exists without the temperature channel.
			pHTempAcquisitionRunning = pHTempAcquisitionRunning ||
					( m_needspHTempCompensation && pHAcquisitionRunning);
			// If the conductivity temperature channel is not running, this falls back to whether
			// conductivity runs. So the conductivity temperature is computed whenever conductivity
			// acquires, with or without compensation.
			bool CondTempAcquisitionRunning = m_tempChannelCond != null &&
					m_tempChannelCond.IsAcquisitionRunning()
					? true : CondAcquisitionRunning;
			CondTempAcquisitionRunning = CondTempAcquisitionRunning ||
					(m_needsCondTempCompensation && CondAcquisitionRunning);
			string calculationError;

			// Limits of a signed 24-bit count: -8388608 to 8388607.
			int overloadUnder = -0x800000;
			int overloadOver = 0x7FFFFF;

			// A missing or defective board sends an abort notice to every existing channel. The
			// method does not return here, so the frame is still processed below.
			calculationError = CheckBoardAvailable();
			if (!String.IsNullOrEmpty(calculationError)) {
				if (m_tempChannelpH != null) {
					m_tempChannelpH.AbortAcquisitionNotification(
							calculationError);
				}
				if (m_tempChannelCond != null) {
					m_tempChannelCond.AbortAcquisitionNotification(
							calculationError);
				}
				if (m_pHChannel != null) {
					m_pHChannel.AbortAcquisitionNotification(
							calculationError);
				}
				if (m_condChannel != null) {
					m_condChannel.AbortAcquisitionNotification(
							calculationError);
				}
			}

			if (pHTempAcquisitionRunning) {
				// NTC counts must lie in 1..0x7FFFFF. The availability bit is checked next, and
				// only then is the temperature calculated.
				if (PH_NTC_Counts <= 0
						|| PH_NTC_Counts > overloadOver) {
					if (m_tempChannelpH != null) {
						m_tempChannelpH.AbortAcquisitionNotification(
								Resources.ErrorpHTemperatureOverload);
					}
				} else if ((dataPackageFlags
						& (int)DataPackageFlags.FLAG_PH_NTC_AVAILABLE)
						== 0) {
					if (m_tempChannelpH != null) {
						m_tempChannelpH.AbortAcquisitionNotification(
								Resources.ErrorBoardDefective);
					}
				} else {
					Temp_ph_Kelvin =
							m_tempCalculationpH.Calculate_Temperature_Kelvin(
							PH_NTC_Counts,
							out calculationError);

					if (!Temp_ph_Kelvin.HasValue) {
						if (m_tempChannelpH != null) {
							m_tempChannelpH.AbortAcquisitionNotification(
									calculationError);
						}
					} else {
						pHTempSuccess = true;
						if (m_tempChannelpH != null) {
							m_tempChannelpH.OnDataPackageReceived(
								frameTime, Temp_ph_Kelvin.Value);
						}
					}
				}
			}

			if (CondTempAcquisitionRunning) {
				if (CL_NTC_Counts <= 0
						|| CL_NTC_Counts > overloadOver) {
					if (m_tempChannelCond != null) {
						m_tempChannelCond.AbortAcquisitionNotification(
								Resources.ErrorCondTemperatureOverload);
					}
				} else if ((dataPackageFlags
						& (int)DataPackageFlags.FLAG_COND_NTC_AVAILABLE)
						== 0) {
					if (m_tempChannelCond != null) {
						m_tempChannelCond.AbortAcquisitionNotification(
								Resources.ErrorBoardDefective);
					}
				} else {
					Temp_Cond_Kelvin =
							m_tempCalculationCond
							.Calculate_Temperature_Kelvin(
							CL_NTC_Counts, out calculationError);

					if (!Temp_Cond_Kelvin.HasValue) {
						if (m_tempChannelCond != null) {
							m_tempChannelCond.AbortAcquisitionNotification(
									calculationError);
						}
					} else {
						CondTempSuccess = true;
						if (m_tempChannelCond != null) {
							m_tempChannelCond.OnDataPackageReceived(
								frameTime, Temp_Cond_Kelvin.Value);
						}
					}
				}
			}

			if (pHAcquisitionRunning) {
				// pH overload means the count is outside the 24-bit range or at least 2^23, or the
				// pH overload flag is set. Each of these sends the overload notice instead of a
				// value.
				if (PH_Signal_Counts < overloadUnder
						|| PH_Signal_Counts > overloadOver
						|| PH_Signal_Counts >= RESOLUTION
						|| ((dataPackageFlags
						& (int)DataPackageFlags.FLAG_OVERLOAD_PH))
						== (int)DataPackageFlags.FLAG_OVERLOAD_PH) {
					if (m_pHChannel != null) {
						m_pHChannel.AbortAcquisitionNotification(
								Resources.ErrorpHOverload);
					}
				} else if ((dataPackageFlags
						& (int)DataPackageFlags.FLAG_PH_AVAILABLE)
						== 0) {
					if (m_pHChannel != null) {
						m_pHChannel.AbortAcquisitionNotification(
								Resources.ErrorBoardDefective);
					}

				} else {
					// If compensation is needed but the temperature failed, the channel gets a
					// notice. Processing goes on: pH is still calculated below at 298.15 K and may
					// still be delivered.
					double pHReferenceTemperature = REF_TEMP;
					if (m_needspHTempCompensation) {
						if (pHTempSuccess) {
							pHReferenceTemperature = Temp_ph_Kelvin.Value;
						} else {
							if (m_pHChannel != null) {
								string message = string.Format(
										Resources.ErrorpHTempCompensation,
										m_tempCalculationpH.LastError);
								m_pHChannel.AbortAcquisitionNotification(
										message);
							}
						}
					}

					double? pH = m_PhCalculation.Calculate_pH(PH_Signal_Counts,
							pHReferenceTemperature,
							out calculationError);

					if (!pH.HasValue) {
						if (m_pHChannel != null) {
							m_pHChannel.AbortAcquisitionNotification(
									calculationError);
						}
					} else {
						if (m_pHChannel != null) {
							m_pHChannel.OnDataPackageReceived(frameTime,
								pH.Value);
						}
					}
				}
			}

			// Conductivity is processed only when the status byte is 0.
			if (CondAcquisitionRunning && condStatus == 0) {
				// The gain flags must contain all bits of 132 or all bits of 130, that is bit 128
				// plus bit 4 or bit 2. Otherwise the frame counts as an overload. For example, 130
				// passes and also turns on Vac scaling.
				if (CL_Counts <= 0
						|| CL_Counts > overloadOver
						|| ((gainFlags & 132) != 132
						&& (gainFlags & 130) != 130)) {
					if (m_condChannel != null) {
						m_condChannel.AbortAcquisitionNotification(
								Resources.ErrorConductivityOverload);
					}
				} else if ((dataPackageFlags
						& (int)DataPackageFlags.FLAG_COND_AVAILABLE) == 0) {
					if (m_condChannel != null) {
						m_condChannel.AbortAcquisitionNotification(
								Resources.ErrorBoardDefective);
					}
				} else {
					double conductivityReferenceTemperature = REF_TEMP;
					if (m_needsCondTempCompensation) {
						if (CondTempSuccess) {
							conductivityReferenceTemperature =
									Temp_Cond_Kelvin.Value;
						} else {
							if (m_condChannel != null) {
								string message = string.Format(
										Resources.ErrorCondTempCompensation,
										m_tempCalculationCond.LastError);
								m_condChannel.AbortAcquisitionNotification(
										message);
							}
						}
					}

					double conductivity_microS;
					// The gain byte is passed as it stands, unlike the masked index in the text
					// path. Only the counts are scaled by Vac.
					int conductivity_raw = (int)Math.Round(factory_gain_scale * CL_Counts);

					string clipMessage = string.Empty;

					double? conductivity_S =
							m_condCalculation.CalculateConductivity(
							conductivity_raw,
							gain,
							conductivityReferenceTemperature,
							out conductivity_microS,
							out calculationError,
							out clipMessage);

					if (!conductivity_S.HasValue) {
						m_condChannel.
								AbortAcquisitionNotification(
								calculationError);
					} else {
						if (m_condChannel != null) {
							m_condChannel.OnDataPackageReceived(
								frameTime, conductivity_S.Value);
						}
					}
				}
			}
		}

		public void HandleTextModeResponse(string response) {
			ParseAndUpdateProperties(response);
		}

		/// <summary>
		/// Classifies a text reply by the name before the first '=' or '!'. SEB_Available counts as
		/// a board reply only when its value parses, and the board counts as available when that
		/// value is above 0. INFO_SEB and FIRMWARE count for both board and detector.
		/// Operating-time replies go to the board only when the value starts with 'C' or 'p'.
		/// Unknown names go to the detector.
		/// </summary>
		internal static void CheckSEBProperty(string response,
				out bool isSEBProperty, out bool isDetectorProperty,
				out bool isSEBBoardAvailable) {
			isSEBBoardAvailable = false;
			isSEBProperty = false;
			isDetectorProperty = false;
			char[] delimiterChars = {'=', '!'};
			string[] parts = response.Split(delimiterChars, 2);
			string reference = parts[0];
			string value = null;

			#region find out if it is a SEB property
			if (parts.GetLength(0) == 2) {
				value = parts[1];
			}

			switch (reference) {
			case SEB_Available:
				int? val = VWD3000_Main.ParseInt32(value);

				isSEBBoardAvailable = val.HasValue && val.Value > 0 ? true : false;
				isSEBProperty = val.HasValue;
				return;

			case INFO_SEB:
				isSEBProperty = true;
				isDetectorProperty = true;
				return;
			case PH_NTC_FactoryCalibration:
			case PH_NTC_Calibration:
			case COND_NTC_FactoryCalibration:
			case COND_NTC_Calibration:
			case BOARD_FactoryCalibration:
			case PH_FactoryCalibration:
			case PH_Calibration:
			case PH_TEMP_COMP:
			case COND_REF_TEMP:
			case COND_REF_TEMP_COMP:
			case COND_CALIBRATION:
			case COND_CALIBRATION_COMMENT:
			case COND_FACTORY_CALIBRATION:
			case SEB_DISPLAY:
			case SEB_DISPLAY_SET:
			case SEB_DISPLAY_ENABLE:
			case SEB_PH_LOWER_LIMITS:
			case SEB_PH_UPPER_LIMITS:
			case COND_CALIBRATION_FUNCTION:
			case SEB_COND_LOWER_LIMITS:
			case SEB_COND_UPPER_LIMITS:
			case SEB_PH_RESPONSETIME:
			case SEB_COND_RESPONSETIME:
			case SEB_ConvMode:
			case SEB_Calibrate:
			case SEB_Cond_FastSettle:
			case SEB_Cond_Gain:
			case SEB_Cond_Enable:
			case SEB_SetToDefault:
				isSEBProperty = true;
				isDetectorProperty = false;
				return;

			case SEB_OPTIME:
				isSEBProperty = value.StartsWith("C") || value.StartsWith("p");
				isDetectorProperty = !isSEBProperty;
				return;
			case FIRMWARE:
				isSEBProperty = true;
				isDetectorProperty = true;
				return;
			}

			isSEBProperty = false;
			isDetectorProperty = true;
			#endregion
		}

		/// <summary>
		/// Returns an empty string for any status other than Error, Undefined or NotAvailable.
		/// Otherwise it returns the matching error text.
		/// </summary>
		internal string CheckBoardAvailable() {
			String boardError = string.Empty;

			switch (m_boardInfo.BoardStatus) {
			case BoardInfo.SEBStatus.Error:
				boardError = Resources.ErrorBoardDefective;
				break;

			case BoardInfo.SEBStatus.Undefined:
			case BoardInfo.SEBStatus.NotAvailable:
				boardError = Resources.ErrorBoardNotAvailable;
				break;
			}

			return boardError;
		}

		internal bool pHSensorAvailable() {
			return m_boardInfo.pHSensorStatus != BoardInfo.SEBStatus
					.NotAvailable;
		}

		internal bool CondSensorAvailable() {
			return m_boardInfo.CondSensorStatus != BoardInfo.SEBStatus
					.NotAvailable;
		}

		internal bool BoardCalibrated() {
			return m_boardCalibration.Valid;
		}

		internal bool CondSensorCalibrated() {
			return m_condCalculation.Calibrated;
		}

		/// <summary>
		/// Gives no result. It writes an Error audit entry for the last calculation error and a
		/// Caution when the sensor is uncalibrated. The three methods below follow the same
		/// pattern.
		/// </summary>
		internal void CheckpHAquirable(IDevice device) {

			String errorMessage = m_PhCalculation.LastError;
			if (!String.IsNullOrEmpty(errorMessage)) {
				device.AuditMessage(AuditLevel.Error, errorMessage);
			}
			if (!m_PhCalculation.Calibrated) {
				device.AuditMessage(AuditLevel.Caution,
						Resources.WarningpHSensorNotCalibrated);
			}
		}

		internal void CheckpHTemperatureAquirable(IDevice device) {
			String errorMessage = m_tempCalculationpH.LastError;
			if (!String.IsNullOrEmpty(errorMessage)) {
				device.AuditMessage(AuditLevel.Error, errorMessage);
			}
			if (!BoardCalibrated()) {
				device.AuditMessage(AuditLevel.Caution,
						Resources.WarningBoardNotCalibrated);
			}
			if (!m_tempCalculationpH.Calibrated) {
				device.AuditMessage(AuditLevel.Caution,
						Resources.WarningpHNtcNotCalibrated);
			}
		}

		internal void CheckCondAquirable(IDevice device) {
			String errorMessage = m_condCalculation.LastError;
			if (!String.IsNullOrEmpty(errorMessage)) {
				device.AuditMessage(AuditLevel.Error, errorMessage);
			}
			String warningMessage = m_condCalculation.LastWarning;
			if (!String.IsNullOrEmpty(warningMessage)) {
				device.AuditMessage(AuditLevel.Caution, warningMessage);
			}

			if (!CondSensorAvailable()) {
				device.AuditMessage(AuditLevel.Error,
						Resources.ErrorCondSensorNotAvailable);
			}
			if (!BoardCalibrated()) {
				device.AuditMessage(AuditLevel.Caution,
						Resources.WarningBoardNotCalibrated);
			}
			if (!m_condCalculation.Calibrated) {
				device.AuditMessage(AuditLevel.Caution,
						Resources.WarningCondSensorNotCalibrated);
			}
		}

		internal void CheckCondTemperatureAquirable(IDevice device) {
			String errorMessage = m_tempCalculationCond.LastError;
			if (!String.IsNullOrEmpty(errorMessage)) {
				device.AuditMessage(AuditLevel.Error, errorMessage);
			}
			if (!BoardCalibrated()) {
				device.AuditMessage(AuditLevel.Caution,
						Resources.WarningBoardNotCalibrated);
			}
			if (!m_tempCalculationCond.Calibrated) {
				device.AuditMessage(AuditLevel.Caution,
						Resources.WarningCondNtcNotCalibrated);
			}
		}

		internal static string GetPropertyMessage(string property, object value,
				string unit) {
			return String.Format(Resources.PropertyValue, property, value, unit);
		}

		/// <summary>
		/// Returns null when the index is past the end or the field is the placeholder "*" or "-".
		/// Otherwise it returns whatever VWD3000_Main.ParseInt32 gives.
		/// </summary>
		internal static int? ParseInt32FromParameterArray(String[] parts,
				int index) {
			int? res = null;
			if (parts.Length > index) {
				if (parts[index] != "*" && parts[index] != "-") {
					res = VWD3000_Main.ParseInt32(parts[index]);
				}
			}

			return res;
		}

		internal void ResetAuditMessageCount() {
			m_dataPackageAudittrail.Clear();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Splits the reply at the first '=' or '!' and dispatches by name. Most branches pass the
		/// raw value text to the matching Initialize or Parse method.
		/// </summary>
		private void ParseAndUpdateProperties(String response) {
			char[] delimiterChars = { '=', '!' };
			string[] parts = response.Split(delimiterChars, 2);
			string reference = parts[0];
			string value = null;

			if (parts.GetLength(0) == 2) {
				value = parts[1];
				// A value that itself begins with '!' is ignored completely.
				if (value.StartsWith("!")) {
					return;
				}
			}

			// Error replies look like "name!E<code>". For example, "SpTC!E12" gives value "E12",
			// and ParseError receives "12" and "SpTC".
			if (response.StartsWith(reference + "!E")) {
				m_mainDevice.ParseError(value.Remove(0,1), reference);
				return;
			}

			switch (reference) {
			case SEB_DISPLAY:
				HandleRawDataValues(value);
				break;

			case PH_NTC_FactoryCalibration:
				m_tempCalculationpH.InitializeFactoryCalibration(value);
				break;

			case COND_NTC_FactoryCalibration:
				m_tempCalculationCond.InitializeFactoryCalibration(value);
				break;

			case BOARD_FactoryCalibration:
				// The calibration must be parsed before its values are passed on to all four
				// calculations. The NTC resistances are also set again in the 'B' branch of
				// INFO_SEB, so the reply that arrives last leaves both values current.
				m_boardCalibration.Parse(value);
				m_dev.AuditMessage(AuditLevel.Debug3, SEBDevice.GetPropertyMessage(
						"Voltage Ratio", m_boardCalibration.Vac, string.Empty));
				m_tempCalculationpH.InitializeRm(
						m_boardInfo.NTCMeasurementResistancePH_kOhm,
						m_boardCalibration.NTCFactor_pH);
				m_tempCalculationCond.InitializeRm(
						m_boardInfo.NTCMeasurementResistanceConductivity_kOhm,
						m_boardCalibration.NTCFactor_Cond);
				m_PhCalculation.InitializeBoardCalibration(
						m_boardCalibration.Offset_pH_mV);

				m_condCalculation.InitializeBoardCalibration(
						m_boardCalibration.Gain1,
						m_boardCalibration.Gain2,
						m_boardCalibration.Gain3,
						m_boardCalibration.Offset1_MicroSiemens,
						m_boardCalibration.Offset2_MicroSiemens,
						m_boardCalibration.Offset3_MicroSiemens,
						m_boardCalibration.RSwitch_Ohm);
				break;

			case PH_FactoryCalibration:
				m_PhCalculation.InitializeFactoryCalibration(value);
				break;

			case PH_Calibration:
				m_PhCalculation.InitializeUserCalibration(value);
				break;

			case PH_TEMP_COMP:
				int? temperatureCompensation = VWD3000_Main.ParseInt32(value);
				// The property is updated only when the value parses. A value that fails to parse
				// still clears the compensation flag, which is set only for the ActualSample mode
				// value.
				if (temperatureCompensation.HasValue) {
					m_prop_pHTempCompensation.Update(
							temperatureCompensation.Value);
				}

				m_needspHTempCompensation = temperatureCompensation.HasValue
						&& temperatureCompensation.Value ==
						(int)SEBTemperatureCalculation.Mode.ActualSample;
				break;

			case COND_REF_TEMP:
				m_condCalculation.InitializeRefTemp(value);
				break;

			case COND_REF_TEMP_COMP:
				m_condCalculation.InitializeRefTempSlope(value);
				// Conductivity compensation is needed only when the board reports a slope that is
				// present and not zero.
				m_needsCondTempCompensation = m_condCalculation.TemperatureSlope != null
						&& m_condCalculation.TemperatureSlope.Value != 0;
				break;

			case COND_CALIBRATION:
				m_condCalculation.InitializeUserCalibration(value);
				break;

			case COND_CALIBRATION_COMMENT:
				m_condCalculation.InitializeUserCalibrationComment(value);
				break;

			case COND_FACTORY_CALIBRATION:
				m_condCalculation.InitializeFactoryCalibration(value);
				break;

			case COND_CALIBRATION_FUNCTION:
				m_condCalculation.InitializeCoefficients(value);
				break;

			case SEB_PH_LOWER_LIMITS:
				m_PhCalculation.InitializeLowerLimits(value);
				break;

			case SEB_PH_UPPER_LIMITS:
				m_PhCalculation.InitializeUpperLimits(value);
				break;

			case SEB_COND_LOWER_LIMITS:
				m_condCalculation.InitializeLowerLimits(value);
				break;

			case SEB_COND_UPPER_LIMITS:
				m_condCalculation.InitializeUpperLimits(value);
				break;

			case SEB_PH_RESPONSETIME:
				if (m_pHChannel != null) {
					m_pHChannel.InitializeResponseTime(value);
				}
				break;

			case SEB_COND_RESPONSETIME:
				if (m_condChannel != null) {
					m_condChannel.InitializeResponseTime(value);
				}
				break;

			case INFO_SEB:
				// Sensor info looks like "p,..." or "C,..." and is handled by ParseSensorInfo. A
				// 'B' prefix carries board info. Values of two characters or fewer, or without a
				// comma in second place, are ignored.
				if (value.Length > 2 && value[1] == ',') {
					char sensorId = value[0];
					if (sensorId == 'p' || sensorId == 'C') {

						string serialNr;
						int? BFactor;
						double? Rn_kOhm;
						double? cellconstant;

						ParseSensorInfo(value, out serialNr,
								out BFactor, out Rn_kOhm, out cellconstant);
						if (sensorId == 'p') {
							m_tempCalculationpH.InitializeAPrimeBPrime(Rn_kOhm, BFactor);
							m_boardInfo.pHSensorSerialNumber = serialNr;
							// Losing the pH sensor is reported here only to the pH temperature
							// channel. The SEB_Available branch also notifies the pH channel.
							if (!pHSensorAvailable() && m_tempChannelpH != null) {
								m_tempChannelpH.pHSensorConnectionLostNotification();
							}

						} else {
							m_tempCalculationCond.InitializeAPrimeBPrime(
									Rn_kOhm, BFactor);
							m_condCalculation.InitializeCellConstant(cellconstant);
							m_boardInfo.CondSensorSerialNumber = serialNr;
							if (!CondSensorAvailable()
									&& m_condChannel != null) {
								m_condChannel
										.CondConnectionLostNotification();
							}
							if (!CondSensorAvailable()
									&& m_tempChannelCond != null) {
								m_tempChannelCond.CondConnectionLostNotification();
							}
						}
						return;
					}

					char deviceId = value[0];
					if (deviceId == 'B') {
						m_boardInfo.Parse(value);

						m_tempCalculationpH.InitializeRm(
								m_boardInfo.NTCMeasurementResistancePH_kOhm,
								m_boardCalibration.NTCFactor_pH);

						m_tempCalculationCond.InitializeRm(
								m_boardInfo
								.NTCMeasurementResistanceConductivity_kOhm,
								m_boardCalibration.NTCFactor_Cond);
					}
				}

				break;

			// When the board reports an error or absence, every existing channel is notified.
			// Otherwise the display is enabled for pH and conductivity. The sensor checks below
			// run in both cases.
			case SEB_Available:
				m_boardInfo.ParseStatus(value);
				string boardError = CheckBoardAvailable();
				if (!String.IsNullOrEmpty(boardError)) {
					if(m_pHChannel != null) {
						m_pHChannel.
								BoardConnectionLostNotification();
					}
					if(m_tempChannelpH != null) {
						m_tempChannelpH.
								BoardConnectionLostNotification();
					}
					if(m_condChannel != null) {
						m_condChannel.
								BoardConnectionLostNotification();
					}
					if(m_tempChannelCond != null) {
						m_tempChannelCond.
								BoardConnectionLostNotification();
					}
				} else {
					int displayValue = (int)SEBDisplay.DisplayValue.pH
							| (int)SEBDisplay.DisplayValue.Conductivity;
					m_mainDevice.TaskSend(
							SEB_DISPLAY_ENABLE,
							displayValue);
				}

				if (!pHSensorAvailable() && m_pHChannel != null) {
					m_pHChannel.pHSensorConnectionLostNotification();
				}
				if (!pHSensorAvailable() && m_tempChannelpH != null) {
					m_tempChannelpH.pHSensorConnectionLostNotification();
				}
				if (!CondSensorAvailable() && m_condChannel != null) {
					m_condChannel.CondConnectionLostNotification();
				}
				if (!CondSensorAvailable() && m_tempChannelCond != null) {
					m_tempChannelCond.CondConnectionLostNotification();
				}
				break;

			// A firmware reply is used to report the board status as a Caution (absent or
			// undefined) or as an Error (defective).
			case FIRMWARE:
				if (m_boardInfo.BoardStatus == BoardInfo.SEBStatus.NotAvailable
						|| m_boardInfo.BoardStatus== BoardInfo.SEBStatus.Undefined) {
					m_dev.AuditMessage(AuditLevel.Caution,
							Resources.WarningSEBConfigured);
				} else if (m_boardInfo.BoardStatus == BoardInfo.SEBStatus.Error) {
					m_dev.AuditMessage(AuditLevel.Error,
							Resources.ErrorBoardDefective);
				}
				break;
			}
		}

		/// <summary>
		/// Fields: id, serial in optional quotes, BFactor, Rn and cell constant, the last two
		/// scaled by 100. For example, "p,\"S1\",3950,1000" gives serial S1, BFactor 3950, Rn 10.00
		/// kOhm and no cell constant.
		/// </summary>
		private void ParseSensorInfo(String message, out string serialNr,
				out int? BFactor, out double? Rn_kOhm, out double? cellconstant) {
			serialNr = string.Empty;
			BFactor = null;
			Rn_kOhm = null;
			cellconstant = null;

			if (!String.IsNullOrEmpty(message)) {
				string[] parts = message.Split(new char[] {','});

				int? property;

				if (parts.Length > 1) {
					if (parts[1] != "*" && parts[1] != "-") {
						serialNr = parts[1].Trim(new char[] {'"'});
					}
				}

				property = ParseInt32FromParameterArray(parts, 2);

				if (property.HasValue) {
					BFactor = property.Value;
				}

				property = ParseInt32FromParameterArray(parts, 3);

				if (property.HasValue) {
					Rn_kOhm = property.Value / PERCENT_100;
				}

				property = ParseInt32FromParameterArray(parts, 4);

				if (property.HasValue) {
					cellconstant = property.Value / PERCENT_100;
				}
			}
		}

		/// <summary>
		/// Reads the five fields in fixed order. A field that is missing, a placeholder or
		/// unparsable stays null.
		/// </summary>
		private void ParseMesurementValues(String message,
				out int? pHRaw,
				out int? pH_NTC_raw,
				out int? Cond_raw,
				out int? Cond_NTC_raw,
				out int? Cond_gain_index) {
			pHRaw = null;
			pH_NTC_raw = null;
			Cond_raw = null;
			Cond_NTC_raw = null;
			Cond_gain_index = null;

			if (!String.IsNullOrEmpty(message)) {
				string[] parts = message.Split(new char[] {','});
				int? property;

				property = ParseInt32FromParameterArray(parts, 0);
				if (property.HasValue) {
					pHRaw = property.Value;
				}

				property = ParseInt32FromParameterArray(parts, 1);
				if (property.HasValue) {
					pH_NTC_raw = property.Value;
				}

				property = ParseInt32FromParameterArray(parts, 2);
				if (property.HasValue) {
					Cond_raw = property.Value;
				}

				property = ParseInt32FromParameterArray(parts, 3);
				if (property.HasValue) {
					Cond_NTC_raw = property.Value;
				}

				property = ParseInt32FromParameterArray(parts, 4);
				if (property.HasValue) {
					Cond_gain_index = property.Value;
				}
			}
		}

		/// <summary>
		/// Each distinct message text is sent at most 10 times, while the count keeps rising.
		/// ResetAuditMessageCount allows it to be sent again.
		/// </summary>
		internal void OutputLimitedAuditMessage(
				AuditLevel level, string msg) {
			if (!m_dataPackageAudittrail.ContainsKey(msg)) {
				m_dataPackageAudittrail[msg] = 0;
			}
			if (m_dataPackageAudittrail[msg] < 10) {
				m_dev.AuditMessage(level, msg);
			}
			m_dataPackageAudittrail[msg]++;
		}
		#endregion

		#region property accessors
		public IDevice Device {
			get {
				return m_dev;
			}
		}

		internal VWD3000_Main MainDevice {
			get {
				return m_mainDevice;
			}
		}
		#endregion
	}
}
