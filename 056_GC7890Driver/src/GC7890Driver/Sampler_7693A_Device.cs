/*
 * Adds tray sample-prep support to the sampler device for the 7693A. When the tray's extended
 * configuration reports a barcode reader (BCRInstalled), it creates method symbols for mixing and
 * barcode-reader heating, each mapped to an instrument path and given a start value. When the tray
 * is installed, it adds the Move and ReturnAll commands, plus Heat and Mix when a barcode reader
 * is present. Each command handler turns its parameters into strings and posts a sample-prep
 * transaction through the shared communication object, with ReportSamplePrepError as the
 * completion callback. Preflight adds heating setpoint constraints and requires prep commands in a
 * program to sit inside an injector Init/Done bracket, and sharing is refused while any prep
 * command is used in a program.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GC7890ConfigHelper;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using CmHelpers;
using GC7890Client;
using GC7890Communication;
using GC7890Driver.Properties;
using GC7890Helper;
using System.Diagnostics;
namespace GC7890Driver
{
	internal class Sampler_7693A_Device : SamplerDevice
	{

		protected const string TO_PARAMETER = "To";
		protected const string FROM_PARAMETER = "From";

		protected const string TEMP_PARAMETER = "Temperature";
		/// <summary>
		/// Lowest value of the Heat temperature type and given the name OFF; PrepCmdHeat_OnCommand
		/// sends the text "OFF" instead of this number.
		/// </summary>
		protected const int TEMPERATURE_OFF = -1;
		protected const string DURATION_PARAMETER = "Duration";
		protected const string SPIN_MODE_PARAMETER = "SpinMode";
		protected const string SPIN_TIME_PARAMETER = "SpinTime";
		protected const string IDLE_TIME_PARAMETER = "IdleTime";
		protected const string REPETITION_PARAMETER = "Repetition";
		protected const string SPEED_PARAMETER = "Speed";

		protected CmBoolSymbol m_UseMixing;
		protected CmIntSymbol m_MixingSpeed;
		protected CmIntSymbol m_MixingCycles;
		protected CmIntGCUIntSymbol m_MixingSpinTime;
		protected CmBoolSymbol m_UseBCRHeating;
		protected CmIntGCUIntSymbol m_BCRHeatingDuration;
		protected IStruct m_BCRHeatingTempStruct;
		protected CmDoubleSymbol m_BCRHeatingNominal;
		protected CmDoubleSymbol m_BCRHeatingValue;

		protected ICommand m_PrepCmdMove;
		protected ICommand m_PrepCmdHeat;
		protected ICommand m_PrepCmdReturnAll;
		protected ICommand m_PrepCmdMix;


		#region constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public Sampler_7693A_Device(IDDK ddk, SamplerConfig SamplerCfg, DeviceManager DeviceMgr)
			: base(ddk, SamplerCfg, DeviceMgr)
		{
		}

		#endregion constructor

		#region Create Symbols/Commands

		/// <summary>
		/// Create Cm Symbols.
		/// </summary>
		public override bool CreateCmSymbols(IDevice ParentDevice)
		{
			// If base creation fails, none of the symbols or commands below are created.
			if( !base.CreateCmSymbols(ParentDevice) )
			{
				return false;
			}
			
			try
			{
				m_DdkDevicePointer.HelpText = SamplerResources.HID_SAMPLER7693;

				// The mixing and heating symbols exist only under this flag, so
				// CollectSharableSymbols and PreflightEndSemanticCheck check the same flag before
				// touching them.
				if (Config.TrayConfiguration.ExtendedConfiguration.BCRInstalled)
				{
					CreateUseMixing();
					CreateMixingSpeed();
					CreateMixingCycles();
					CreateMixingSpinTime();

					CreateUseBCRHeating();
					CreateBCRHeatingDuration();
					CreateBCRHeatingTemperature();
					// Ties the nominal setpoint to the UseBCRHeating property with the value On.
					// Both symbols must already exist, so this comes after CreateUseBCRHeating and
					// CreateBCRHeatingTemperature.
					m_BCRHeatingNominal.Attach(m_UseBCRHeating.OnPropertyCallback, SamplerDevice.EnableEnum.On);

					// Dereferences all seven symbols, so it must run after they are created.
					// Called without BCRInstalled, it would meet null fields.
					CollectSharableSymbols();
				}
				// These are the same conditions GetAllSamplePrepCommands uses, so the preflight
				// and sharing checks see exactly the commands built here.
				if (Config.TrayConfiguration.ExtendedConfiguration.Installed)
				{
					if (Config.TrayConfiguration.ExtendedConfiguration.BCRInstalled)
					{
						CreatePrepCmdHeat();
					}
					CreatePrepCmdReturnAll();
					if (Config.TrayConfiguration.ExtendedConfiguration.BCRInstalled)
					{
						CreatePrepCmdMix();
					}
					CreatePrepCmdMove();
				}
			}
			catch (Exception ex)
			{
				// The message is traced and false is returned; symbols created before the failure
				// are left in place.
				Trace.WriteLine(ex.Message);
				return false;
			}
			return true;
		}

		private void CollectSharableSymbols()
		{
			// Each property is registered with a null value; only the method-side properties are
			// listed, not the actual-temperature Value.
			SharableSymbols.Add(m_UseMixing.IntProperty, null);
			SharableSymbols.Add(m_MixingSpeed.IntProperty, null);
			SharableSymbols.Add(m_MixingCycles.IntProperty, null);
			SharableSymbols.Add(m_MixingSpinTime.IntProperty, null);
			SharableSymbols.Add(m_UseBCRHeating.IntProperty, null);
			SharableSymbols.Add(m_BCRHeatingDuration.IntProperty, null);
			SharableSymbols.Add(m_BCRHeatingNominal.DoubleProperty, null);
		}

		private void CreateBCRHeatingTemperature()
		{
			// The struct groups the actual temperature (Value) and the setpoint (Nominal). Its
			// default get and set properties are wired to these at the end of this method.
			m_BCRHeatingTempStruct = m_DdkDevicePointer.CreateStruct("BCRHeatingTemperature", SamplerResources.HID_BCRTEMP_STRUCT);

			// Range 0 to 80 °C, mapped to the instrument the device is installed on.
			m_BCRHeatingValue = new CmDoubleSymbol(
																			m_DDK,
																			m_BCRHeatingTempStruct,
																			StandardPropertyID.Value,
																			"Value",
																			SamplerResources.HID_BCRTEMP_VALUE,
																			0,
																			80,
																			0,
																			"°C",
																			null,
																			null,
																			m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
			// The actual value is bound to a single status path. Unlike Nominal, it gets no
			// CustomizeSymbol(true) call and the path is not passed twice.
			string instrumentName = "GC_Status.ALS.BarcodeHeaterActual";
			m_BCRHeatingValue.CustomizeSymbol(instrumentName);

			// Start value of 50 °C, shown until the first real update.
			m_BCRHeatingValue.InitialUpdate(50);

			m_BCRHeatingNominal = new CmDoubleSymbol(
																			m_DDK,
																			m_BCRHeatingTempStruct,
																			StandardPropertyID.Nominal,
																			"Nominal",
																			SamplerResources.HID_BCRTEMP_NOMINAL,
																			0,
																			80,
																			0,
																			"°C",
																			null,
																			null,
																			m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

			m_BCRHeatingNominal.CustomizeSymbol(true);
			instrumentName = "GC_Method.Sampler.Tray.BCRHeating.Setpt";
			m_BCRHeatingNominal.CustomizeSymbol(instrumentName, instrumentName);

			m_BCRHeatingNominal.InitialUpdate(50);

			// Reading the struct returns the measured value, while writing it sets the setpoint.
			m_BCRHeatingTempStruct.DefaultGetProperty = m_BCRHeatingValue.DoubleProperty;
			m_BCRHeatingTempStruct.DefaultSetProperty = m_BCRHeatingNominal.DoubleProperty ;
		}
		private void CreateBCRHeatingDuration()
		{
			// Range 0 to 60 min, start value 1.
			m_BCRHeatingDuration = new CmIntGCUIntSymbol(
																			m_DDK, m_DdkDevicePointer,
																			null,
																			"BCRHeatingTime",
																			SamplerResources.HID_BCR_HEATING_DURATION,
																			0,
																			60,
																			"min",
																			"min",
																			null,
																			null);
			
			m_BCRHeatingDuration.CustomizeSymbol(true);
			string instrumentName = "GC_Method.Sampler.Tray.BCRHeating.Duration";
			m_BCRHeatingDuration.CustomizeSymbol(instrumentName, instrumentName);
			
			m_BCRHeatingDuration.InitialUpdate(1);
		}

		private void CreateUseBCRHeating()
		{
			m_UseBCRHeating = new CmBoolSymbol(
																			m_DDK, m_DdkDevicePointer,
																			null,
																			"UseBCRHeating",
																			SamplerResources.HID_USE_BCR_HEATING,
																			typeof(SamplerDevice.EnableEnum));

			m_UseBCRHeating.CustomizeSymbol(true);
			string instrumentName = "GC_Method.Sampler.Tray.BCRHeating.Enable";
			m_UseBCRHeating.CustomizeSymbol(instrumentName, instrumentName);
			
			// Convert.ToInt32(false) is 0, so heating starts disabled.
			m_UseBCRHeating.InitialUpdate(Convert.ToInt32(false));
		}

		private void CreateMixingSpinTime()
		{
			// Range 1 to 60 s, start value 10.
			m_MixingSpinTime = new CmIntGCUIntSymbol(
																			m_DDK, m_DdkDevicePointer,
																			null,
																			"MixingCycleTime",
																			SamplerResources.HID_MIXING_CYCLE_TIME,
																			1,
																			60,
																			"s",
																			"s",
																			null,
																			null);
			m_MixingSpinTime.CustomizeSymbol(true);
			string instrumentName = "GC_Method.Sampler.Tray.Mixing.Time";
			m_MixingSpinTime.CustomizeSymbol(instrumentName, instrumentName);
			
			m_MixingSpinTime.InitialUpdate(10);
		}
		private void CreateMixingCycles()
		{
			// Range 1 to 100 with no unit, start value 2.
			m_MixingCycles = new CmIntSymbol(
																			m_DDK, m_DdkDevicePointer,
																			null,
																			"MixingCycles",
																			SamplerResources.HID_MIXING_CYCLES,
																			1,
																			100,
																			string.Empty,
																			null,
																			null);
			
			m_MixingCycles.CustomizeSymbol(true);
			string instrumentName = "GC_Method.Sampler.Tray.Mixing.Cycles";
			m_MixingCycles.CustomizeSymbol(instrumentName, instrumentName);
			
			m_MixingCycles.InitialUpdate(2);
		}
		private void CreateMixingSpeed()
		{
			// Range 200 to 4000 rpm, start value 1000; the Mix command's Speed parameter uses the
			// same range.
			m_MixingSpeed = new CmIntSymbol(
																			m_DDK, m_DdkDevicePointer,
																			null,
																			"MixingSpeed",
																			SamplerResources.HID_MIXING_SPEED,
																			200,
																			4000,
																			"rpm",
																			null,
																			null);
			m_MixingSpeed.CustomizeSymbol(true);
			string instrumentName = "GC_Method.Sampler.Tray.Mixing.Speed";
			m_MixingSpeed.CustomizeSymbol(instrumentName, instrumentName);
			
			m_MixingSpeed.InitialUpdate(1000);
		}
		private void CreateUseMixing()
		{
			m_UseMixing = new CmBoolSymbol(
																			m_DDK, m_DdkDevicePointer,
																			null,
																			"UseMixing",
																			SamplerResources.HID_USE_MIXING,
																			typeof(SamplerDevice.EnableEnum));

			m_UseMixing.CustomizeSymbol(true);
			string instrumentName = "GC_Method.Sampler.Tray.Mixing.Enable";
			m_UseMixing.CustomizeSymbol(instrumentName, instrumentName);
			
			m_UseMixing.InitialUpdate(Convert.ToInt32(false));
		}

		private void CreatePrepCmdHeat()
		{
			m_PrepCmdHeat = m_DdkDevicePointer.CreateCommand("Heat", SamplerResources.HID_CMD_HEAT);

			// Range -1 to 80 with -1 named OFF, which gives 0 to 80 °C plus an off choice.
			ITypeInt TempType = m_DDK.CreateInt(TEMPERATURE_OFF, 80);
			TempType.AddNamedValue("OFF", TEMPERATURE_OFF);
			TempType.Unit = new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.Degree_Celsius);

			// Range 0 to 3600, labelled in minutes.
			ITypeInt DurationType = m_DDK.CreateInt(
							0,
							3600);
			DurationType.Unit = new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.Minute);

			m_PrepCmdHeat.AddParameter(TEMP_PARAMETER, SamplerResources.HID_CMD_HEAT_PARAM_TEMP, TempType);
			m_PrepCmdHeat.AddParameter(DURATION_PARAMETER, SamplerResources.HID_CMD_HEAT_PARAM_DURATION, DurationType);
			
			//don't perform sequence checks for program file if entering the command with GC off
			m_PrepCmdHeat.AuditLevel = AuditLevelConst.SequenceCheckExcludingAllocateAndOffline;
			m_PrepCmdHeat.OnCommand += new CommandEventHandler(PrepCmdHeat_OnCommand);
		}
		private void CreatePrepCmdReturnAll()
		{
			m_PrepCmdReturnAll = m_DdkDevicePointer.CreateCommand("ReturnAll", SamplerResources.HID_CMD_RETURN_ALL);
			//don't perform sequence checks for program file if entering the command with GC off
			m_PrepCmdReturnAll.AuditLevel = AuditLevelConst.SequenceCheckExcludingAllocateAndOffline;
			m_PrepCmdReturnAll.OnCommand += new CommandEventHandler(PrepCmdReturnAll_OnCommand);
		}

		private void CreatePrepCmdMix()
		{
			m_PrepCmdMix = m_DdkDevicePointer.CreateCommand("Mix", SamplerResources.HID_CMD_MIX);

			// Only two values are allowed: 1 (Bidirectional) and 2 (Unidirectional).
			ITypeInt SpinMode = m_DDK.CreateInt(1, 2);
			SpinMode.AddNamedValue("Bidirectional", 1);
			SpinMode.AddNamedValue("Unidirectional", 2);
			m_PrepCmdMix.AddParameter(SPIN_MODE_PARAMETER, SamplerResources.HID_CMD_MIX_PARAM_SPIN, SpinMode);

			// Range 1 to 60, labelled in minutes.
			ITypeInt SpinTimeType = m_DDK.CreateInt(1, 60);
			SpinTimeType.Unit = new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.Minute);
			m_PrepCmdMix.AddParameter(SPIN_TIME_PARAMETER, SamplerResources.HID_CMD_MIX_PARAM_SPIN_TIME, SpinTimeType);

			// Range 0 to 15, labelled in minutes.
			ITypeInt IdleTimeType = m_DDK.CreateInt(0, 15);
			IdleTimeType.Unit = new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.Minute);
			m_PrepCmdMix.AddParameter(IDLE_TIME_PARAMETER, SamplerResources.HID_CMD_MIX_PARAM_DWELL_TIME, IdleTimeType);

			ITypeInt RepetitionType = m_DDK.CreateInt(1, 100);
			m_PrepCmdMix.AddParameter(REPETITION_PARAMETER, SamplerResources.HID_CMD_MIX_PARAM_NUM_CYCLES, RepetitionType);

			ITypeInt SpeedType = m_DDK.CreateInt(200, 4000);
			SpeedType.Unit = new UnitConversion().PhysUnitName(UnitConversion.PhysUnitEnum.RevPerMin);
			m_PrepCmdMix.AddParameter(SPEED_PARAMETER, SamplerResources.HID_CMD_MIX_PARAM_SPEED, SpeedType);

			//don't perform sequence checks for program file if entering the command with GC off
			m_PrepCmdMix.AuditLevel = AuditLevelConst.SequenceCheckExcludingAllocateAndOffline;

			m_PrepCmdMix.OnCommand += new CommandEventHandler(PrepCmdMix_OnCommand);
		}
		private void CreatePrepCmdMove()
		{
			m_PrepCmdMove = m_DdkDevicePointer.CreateCommand("Move", SamplerResources.HID_CMD_MOVE);

			// int type depends on gcmove positions
			ITypeInt PositionsType = m_DDK.CreateInt(-16, Config.TrayConfiguration.ExtendedConfiguration.Positions);
			foreach (PositionSt st in CmdMovePositions.CmdMovePositionEntries)
			{
				PositionsType.AddNamedValue(st.CmNamedString, st.CmNamedValue);
			}
			
			// From and To share one type instance, so both accept the same range and names.
			m_PrepCmdMove.AddParameter(FROM_PARAMETER, SamplerResources.HID_CMD_MOVE_PARAM_FROM, PositionsType);
			m_PrepCmdMove.AddParameter(TO_PARAMETER, SamplerResources.HID_CMD_MOVE_PARAM_TO, PositionsType);
			
			//don't perform sequence checks for program file if entering the command with GC off
			m_PrepCmdMove.AuditLevel = AuditLevelConst.SequenceCheckExcludingAllocateAndOffline;
			m_PrepCmdMove.OnCommand += new CommandEventHandler(PrepCmdMove_OnCommand);
		}
		#endregion Create Symbols/Commands

		/// <summary>
		/// Sharing is only possible if no sample prep command is used in any program.
		/// </summary>
		internal override bool IsSharingPossible(CompareProgramEventHandlerArgs args)
		{
			List<ICommand> allCommands = GetAllSamplePrepCommands();
			// Both the base conditions and the prep-command check must pass; any single prep
			// command used in any program blocks sharing.
			return ((base.IsSharingPossible(args)) && (!Preflighting.IsUsedAtLeastInOnePGM(args, allCommands)));
		}


		/// <summary>
		/// Peforms all preflight checks that need to be executed on Instrument see CR01233453
		/// Force the Control Setpoints to the right value.
		/// </summary>
		public override void PreflightEndSemanticCheck(PreflightEventArgs pgmContext)
		{
			 // The base checks run first, and the tray-specific checks below are only added to
			 // them.
			 base.PreflightEndSemanticCheck(pgmContext);
			 if (Config.TrayConfiguration.ExtendedConfiguration.BCRInstalled)
			 {
				 // Guarded by BCRInstalled because the heating symbols exist only then.
				 Preflighting.ControlSetpointConstraints(m_DdkDevicePointer, pgmContext, m_UseBCRHeating.IntProperty, m_BCRHeatingNominal.DoubleProperty);
			 }
			 if (Config.TrayConfiguration.ExtendedConfiguration.Installed)
			 {
				 CheckInjectorSamplePrepInitDoneBracket(pgmContext);
			 }
		}
		private void CheckInjectorSamplePrepInitDoneBracket(PreflightEventArgs pgmContext)
		{
			// Manual runs are not checked.
			if (pgmContext.RunContext.IsManual)
			{
				return;
			}
			List<InjectorDevice> injectorDevices = DeviceManager.InjectorDeviceList;
			// Holds the 7693A injectors in list order; injectors of other types are skipped.
			Injector_7693A_Device[] injectors = new Injector_7693A_Device[2];
			int i = 0;
			foreach (InjectorDevice injectorDev in injectorDevices)
			{
				Injector_7693A_Device inj = injectorDev as Injector_7693A_Device;
				if (inj != null)
				{
					injectors[i++] = inj;
				}
			}
			// With no 7693A injector there is no bracket to check against, so the check is
			// skipped.
			if (injectors[0] == null)
			{
				return;
			}
			// Each flag starts false; an absent second injector never opens a bracket, so only
			// the present one decides.
			bool insideInitDoneBracket1 = false;
			bool insideInitDoneBracket2 = false;
			bool noMatch = false;
			List<ICommand> allSamplePrepCommands = GetAllSamplePrepCommands();
			 
			foreach (IProgramStep step in pgmContext.RunContext.ProgramSteps)
			{
				if (injectors[0] != null)
				{
					// A bracket opens on a step that uses Init and closes on a step that uses
					// Done; a step using both leaves it closed. Example: steps Init, Move, Done,
					// Mix give open, open, closed, closed, so Move passes and Mix fails.
					insideInitDoneBracket1 = insideInitDoneBracket1 || Preflighting.IsUsed(step, injectors[0].PrepCmdInit);
					insideInitDoneBracket1 = insideInitDoneBracket1 && !Preflighting.IsUsed(step, injectors[0].PrepCmdDone);
				}
				if (injectors[1] != null)
				{
					insideInitDoneBracket2 = insideInitDoneBracket2 || Preflighting.IsUsed(step, injectors[1].PrepCmdInit);
					insideInitDoneBracket2 = insideInitDoneBracket2 && !Preflighting.IsUsed(step, injectors[1].PrepCmdDone);
				}
				// Flags are updated before this test, so a prep command on the same step as Init
				// counts as inside. The first offending step ends the scan, so one error is
				// reported however many steps break the rule.
				if (allSamplePrepCommands.Exists(delegate(ICommand command) { return Preflighting.IsUsed(step, command); } )
					 && (!insideInitDoneBracket1 && !insideInitDoneBracket2))
				{
					 noMatch = true;
					break;
				}
			}
			if (noMatch)
			{
				AuditMessage(AuditLevel.Error, InjectorResources.ERR_SAMPLE_PREP_CMD_USED_OUTSIDE);
			}
		}

		private void PrepCmdMove_OnCommand(CommandEventArgs args)
		{
			// GetCmdMovePosition returns "" if it cannot get position string from the enum
			string from = GetCmdMovePosition(args, FROM_PARAMETER);
			string to = GetCmdMovePosition(args, TO_PARAMETER);

			// Posts MOVE with exactly two arguments, from and to; errors arrive later through
			// ReportSamplePrepError.
			Communication.GetCommunication().PostSamplePrepTransaction( 
					new BaseSamplePrepTransaction(
						new Action<int>(ReportSamplePrepError),
						PreparationLocation.GC,
						"MOVE", new string[2]{from, to}
					)
			);
		}

		private string GetCmdMovePosition(CommandEventArgs args, string parameterName)
		{
			string gcParam = string.Empty;
			// FindParameter names the parameter on the Move command, and the cast yields null if
			// the value is absent or not an int.
			IIntParameterValue intParam = args.ParameterValue(m_PrepCmdMove.FindParameter(parameterName)) as IIntParameterValue;
			if (intParam != null && intParam.Value != null)
			{
				// Maps the chosen integer to the instrument's position text.
				gcParam = CmdMovePositions.GetGCParameter((int)intParam.Value);
			}
			return gcParam;
		}

		private void PrepCmdHeat_OnCommand(CommandEventArgs args)
		{
			string temperatureString = string.Empty;
			IIntParameterValue temperatureParam = args.ParameterValue(m_PrepCmdHeat.FindParameter(TEMP_PARAMETER)) as IIntParameterValue;
			if (temperatureParam != null && temperatureParam.Value != null)
			{
				// Example: 60 becomes "60" and -1 becomes "OFF". InvariantCulture keeps the digits
				// free of local formatting, and a missing value stays "".
				temperatureString = (temperatureParam.Value != TEMPERATURE_OFF) ? ((int)temperatureParam.Value).ToString(CultureInfo.InvariantCulture) : "OFF";
			}

			string durationString = string.Empty;
			IIntParameterValue durationParam = args.ParameterValue(m_PrepCmdHeat.FindParameter(DURATION_PARAMETER)) as IIntParameterValue;
			if (durationParam != null && durationParam.Value != null)
			{
				// A missing duration is sent as "".
				durationString = ((int)durationParam.Value).ToString(CultureInfo.InvariantCulture);
			}

			Communication.GetCommunication().PostSamplePrepTransaction(
					new BaseSamplePrepTransaction(
						new Action<int>(ReportSamplePrepError),
						PreparationLocation.GC,
						"HEAT", new string[2] { temperatureString, durationString }
					)
			);
		}

		private void PrepCmdReturnAll_OnCommand(CommandEventArgs args)
		{
			// ReturnAll takes no parameters, so RA is posted with an empty argument array.
			Communication.GetCommunication().PostSamplePrepTransaction(
					new BaseSamplePrepTransaction(
						new Action<int>(ReportSamplePrepError),
						PreparationLocation.GC,
						"RA", new string[0] { }
					)
			);
		}

		private void PrepCmdMix_OnCommand(CommandEventArgs args)
		{
			string[] parameterNames = new string[]
			                          	{
			                          		SPIN_MODE_PARAMETER, 
																			SPIN_TIME_PARAMETER, 
																			IDLE_TIME_PARAMETER, 
																			REPETITION_PARAMETER, 
																			SPEED_PARAMETER
			                          	};
			// The order of names here sets the order of arguments in the MIX transaction.
			string[] intParamString = CommandParameterHelper.GetIntParameterAsStrings(args, m_PrepCmdMix, parameterNames);

			Communication.GetCommunication().PostSamplePrepTransaction(
					new BaseSamplePrepTransaction(
						new Action<int>(ReportSamplePrepError),
						PreparationLocation.GC,
						"MIX", intParamString
					)
			);
		}

		private void ReportSamplePrepError(int errorCode)
		{
			// Zero is treated as success and produces no message.
			if (errorCode != 0)
			{
				// The user-facing error uses the text for the code, and a Debug entry below keeps
				// the raw number.
				AuditMessage(AuditLevel.ApplicationError, 
					string.Format(Properties.Resources.ERR_SAMPLE_PREP_STOPPED, SamplerErrorCode.GetErrorString(errorCode))
				);

				AuditMessage(AuditLevel.Debug, string.Format(Properties.Resources.ERR_SAMPLER_ERROR_CODE, errorCode ));
			}
		}
		
		/// <summary>
		/// Builds the list in the same order and under the same flags as CreateCmSymbols: Move and
		/// ReturnAll when the tray is installed, plus Heat and Mix with a barcode reader. The list
		/// is empty when no tray is installed.
		/// </summary>
		private List<ICommand> GetAllSamplePrepCommands()
		{
			List<ICommand> allSamplePrepCommands = new List<ICommand>();
			if (Config.TrayConfiguration.ExtendedConfiguration.Installed)
			{
				allSamplePrepCommands.Add(m_PrepCmdMove);
				allSamplePrepCommands.Add(m_PrepCmdReturnAll);
				if (Config.TrayConfiguration.ExtendedConfiguration.BCRInstalled)
				{
					allSamplePrepCommands.Add(m_PrepCmdHeat);
					allSamplePrepCommands.Add(m_PrepCmdMix);
				}
			}
			return allSamplePrepCommands;
		}
	}
}
