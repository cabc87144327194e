/*
 * Builds the symbols for a volatiles interface (VI) inlet and checks during preflight that they
 * are consistent with the selected mode. Creation order matters: Mode and the gas saver symbols
 * must exist before they are linked or referenced. Preflight first allows each setpoint only in
 * certain modes. It then warns on mode changes that need plumbing changes and, in Splitless,
 * compares purge and gas saver times with the sampling end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Agilent.Analytical.WS7890.Client;
using GC7890ConfigHelper;
using GC7890Driver.Properties;

namespace GC7890Driver
{
	class Inlet_VI_Device : InletDevice
   {
		//MANDATORY SYMBOLS
		protected CmIntSymbol m_Mode;
		/// <summary>
		/// Valid only in Split mode, as enforced in PreflightEndReadyCheck.
		/// </summary>
		protected CmDoubleSymbol m_SplitRatio;

		//OPTIONAL SYMBOLS
		protected CmOnOffSymbol m_GasSaver;
		/// <summary>
		/// Gas saver flow and time are attached to m_GasSaver's on/off callback with the On state.
		/// </summary>
		protected CmDoubleSymbol m_GasSaverFlow;
		protected CmDoubleSymbol m_GasSaverTime;
		protected CmDoubleSymbol m_PurgeFlow;
		protected CmDoubleSymbol m_PurgeTime;
		/// <summary>
		/// Published under the VIInjectTime method path, not a SamplingEnd path.
		/// </summary>
		protected CmDoubleSymbol m_SamplingEnd;

      public Inlet_VI_Device(IDDK ddk, InletConfig InletCfg, DeviceManager DeviceMgr) : base(ddk, InletCfg, DeviceMgr)
      {
      }
      #region DDK overloads


		/// <summary>
		/// Creates the CM symbols representing the 7890 Inlet properties.
		/// </summary>
		public override bool CreateCmSymbols(IDevice ParentDevice)
		{
			// If the base symbols failed, none of the VI symbols are created and the later
			// preflight code would see null fields.
			if (!base.CreateCmSymbols(ParentDevice))
			{
				return false;
			}

			try
			{
				//Mandatory Symbols
				CreateMode();
				CreateSplitRatio();

				//Optional Symbols
				CreateGasSaver();
				CreateGasSaverFlow();
            // Must follow CreateGasSaver, because m_GasSaver is dereferenced here; a null
            // reference would be caught below and turn into false.
            m_GasSaverFlow.Attach(new DependendPropertyCallback(m_GasSaver.OnPropertyCallback_OnOff), OnOffState.On);
				CreateGasSaverTime();
            m_GasSaverTime.Attach(new DependendPropertyCallback(m_GasSaver.OnPropertyCallback_OnOff), OnOffState.On);
				CreatePurgeFlow();
				CreatePurgeTime();
				CreateSamplingEnd();

				// Marks this device with type ID 5.
				m_TypeID.InitialUpdate(5);
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message);
				return false;
			}

			return true;
		}

      private void CreateMode()
      {
         const string SPLIT = "Split";
         const string SPLITLESS = "Splitless";
         const string DIRECT = "Direct";

         // The strings and values are paired by index, so both arrays must keep the same order.
         string[] modeStrings = { SPLIT, SPLITLESS, DIRECT };
         int[] modeValues = { (int) Inlet_Method_Enums.Mode.Split, 
                              (int) Inlet_Method_Enums.Mode.Splitless,
									   (int) Inlet_Method_Enums.Mode.Direct };

			// The minimum and maximum are taken from the first and last values, so the array must
			// run from the lowest to the highest enum value for the range to cover all three
			// modes.
			m_Mode = new CmIntSymbol(m_DDK, 
                     m_DdkDevicePointer, 
							null, 
							"Mode", 
							InletResources.HID_VI_MODE,
							modeValues[0],
							modeValues[modeValues.Length - 1],
							"",
							modeStrings,
							modeValues);
			m_Mode.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.Mode",
									"GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.Mode");
			m_Mode.CustomizeSymbol(true);

			// Starts in Direct mode.
			m_Mode.InitialUpdate((int)Inlet_Method_Enums.Mode.Direct);
      }

      private void CreateSplitRatio()
      {
			// The split ratio range comes from the extended configuration of this inlet, and the
			// starting value is 1.0.
			m_SplitRatio = new CmDoubleSymbol(m_DDK, 
												m_DdkDevicePointer, 
												null, 
												"SplitRatio", 
												InletResources.HID_SPLITRATIO,
												Config.ExtendedConfiguration.MinSplitRatio,
												Config.ExtendedConfiguration.MaxSplitRatio,
												1,
												"",
												null,
												null,
												m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
			m_SplitRatio.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.SplitRatio",
															"GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.SplitRatio");
			m_SplitRatio.CustomizeSymbol(true);
         m_SplitRatio.InitialUpdate(1.0);
		}

      private void CreateGasSaver()
      {
			// Starts switched off; gas saver flow and time depend on its on state.
			m_GasSaver = new CmOnOffSymbol(m_DDK, m_DdkDevicePointer, "GasSaver", InletResources.HID_GASSAVER);
			m_GasSaver.CustomizeSymbol(
          "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.State",
          "GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.State");
			m_GasSaver.CustomizeSymbol(true);
			m_GasSaver.InitialUpdate(0);
		}

      private void CreateGasSaverFlow()
      {
			// The flow range is read from the configuration, with the shared flow unit.
			m_GasSaverFlow = new CmDoubleSymbol(m_DDK, 
												m_DdkDevicePointer, 
												null, 
												"GasSaverFlow",
												InletResources.HID_GASSAVERFLOW,
												Config.ExtendedConfiguration.MinGasSaverFlow,
												Config.ExtendedConfiguration.MaxGasSaverFlow,
												2,
												SymbolUnitFlow,
												null,
												null,
												m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));

			m_GasSaverFlow.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.Flow",
											"GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.Flow");
			m_GasSaverFlow.CustomizeSymbol(true);

         m_GasSaverFlow.InitialUpdate(0.0);
		}

      private void CreateGasSaverTime()
      {
			m_GasSaverTime = new CmDoubleSymbol(m_DDK, 
												m_DdkDevicePointer, 
												null, 
												"GasSaverTime",
												InletResources.HID_GASSAVERTIME,
												Config.ExtendedConfiguration.MinGasSaverTime,
												Config.ExtendedConfiguration.MaxGasSaverTime,
												2,
												"min",
												null,
												null,
												m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
			m_GasSaverTime.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.Time",
															"GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.GasSaver.Time");
			m_GasSaverTime.CustomizeSymbol(true);
         m_GasSaverTime.InitialUpdate(0.0);
		}

      private void CreatePurgeFlow()
      {

			// Only allowed in Splitless mode; see PreflightEndReadyCheck.
			m_PurgeFlow = new CmDoubleSymbol(m_DDK, 
												m_DdkDevicePointer, 
												null, 
												"PurgeFlow",
												InletResources.HID_PURGEFLOW,
												Config.ExtendedConfiguration.MinPurgeFlow,
												Config.ExtendedConfiguration.MaxPurgeFlow,
												1,
												SymbolUnitFlow,
												null,
												null,
												m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
			m_PurgeFlow.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PurgeFlow",
											"GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PurgeFlow");
			m_PurgeFlow.CustomizeSymbol(true);
			m_PurgeFlow.InitialUpdate(0.0);
		}

      private void CreatePurgeTime()
      {
			m_PurgeTime = new CmDoubleSymbol(m_DDK, 
											m_DdkDevicePointer, 
											null, 
											"PurgeTime",
											InletResources.HID_PURGETIME,
											Config.ExtendedConfiguration.MinPurgeTime,
											Config.ExtendedConfiguration.MaxPurgeTime,
											2,
											"min",
											null,
											null,
											m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
			m_PurgeTime.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PurgeTime",
										"GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.PurgeTime");
			m_PurgeTime.CustomizeSymbol(true);
			m_PurgeTime.InitialUpdate(0.0);
		}

      private void CreateSamplingEnd()
      {
			// Allowed in both Splitless and Direct modes.
			m_SamplingEnd = new CmDoubleSymbol(m_DDK, 
												m_DdkDevicePointer, 
												null, 
												"SamplingEnd",
												InletResources.HID_SAMPLINGEND,
												Config.ExtendedConfiguration.MinSamplingEnd,
												Config.ExtendedConfiguration.MaxSamplingEnd,
												2,
												"min",
												null,
												null,
												m_DeviceManager.GetInstrumentMap(Config.ExtendedConfiguration.InstalledOnInstrument));
			m_SamplingEnd.CustomizeSymbol("GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.VIInjectTime",
											"GC_Method.GC.Inlet[" + m_StrPos + "].Setpoints.Operation.VIInjectTime");
			m_SamplingEnd.CustomizeSymbol(true);
			m_SamplingEnd.InitialUpdate(0.0);
		}

		public override void PreflightEndReadyCheck(PreflightEventArgs pgmContext)
		{
			base.PreflightEndReadyCheck(pgmContext);

			// Each call ties one setpoint to the modes listed in its array and leaves its
			// reporting to Preflighting.
			Preflighting.SetOnlyInCertainModes(
				m_DdkDevicePointer, pgmContext, m_PurgeFlow.DoubleProperty, m_Mode.IntProperty, new int[] {(int)Inlet_Method_Enums.Mode.Splitless });
			Preflighting.SetOnlyInCertainModes(
				m_DdkDevicePointer, pgmContext, m_PurgeTime.DoubleProperty, m_Mode.IntProperty, new int[] { (int)Inlet_Method_Enums.Mode.Splitless });
			Preflighting.SetOnlyInCertainModes(
				m_DdkDevicePointer, pgmContext, m_SamplingEnd.DoubleProperty, m_Mode.IntProperty, new int[] { (int)Inlet_Method_Enums.Mode.Splitless, (int)Inlet_Method_Enums.Mode.Direct});
			Preflighting.SetOnlyInCertainModes(
				m_DdkDevicePointer, pgmContext, m_SplitRatio.DoubleProperty, m_Mode.IntProperty, new int[] { (int)Inlet_Method_Enums.Mode.Split });

         // These checks run after the base and mode checks, and each reads the mode again itself.
         WarnOnModeChanges(pgmContext);
			SamplingEndDependencies(pgmContext);
		}

		private void WarnOnModeChanges(PreflightEventArgs pgmContext)
		{
			// A null value here means there is nothing to compare, so no warning is issued.
			int? oldMode = Preflighting.GetValue(pgmContext.RunContext, m_Mode.IntProperty);
			if (oldMode != null)
			{
				// A null current mode becomes 0 and matches none of the cases, so no warning is
				// raised.
				switch (m_Mode.IntProperty.Value.GetValueOrDefault())
				{
					case (int)Inlet_Method_Enums.Mode.Split:
					case (int)Inlet_Method_Enums.Mode.Splitless:
						// Leaving Direct for Split or Splitless triggers the split-removed
						// warning.
						if (oldMode.Value == (int)Inlet_Method_Enums.Mode.Direct)
						{
							AuditMessage(AuditLevel.Warning, InletResources.WARN_CHECK_SPLIT_REMOVED);
						}
						break;

					case (int)Inlet_Method_Enums.Mode.Direct:
						// Switching into Direct from any other mode triggers the split-plumbed
						// warning; staying in Direct does not.
						if (oldMode.Value != (int)Inlet_Method_Enums.Mode.Direct)
						{
							AuditMessage(AuditLevel.Warning, InletResources.WARN_CHECK_SPLIT_PLUMBED);
						}
						break;
				}
			}
         }

		private void SamplingEndDependencies(PreflightEventArgs pgmContext)
		{
			// Uses the programmed mode if one is set, otherwise the actual mode.
			int newMode = Preflighting.GetPgmOrActualValue(pgmContext.RunContext, m_Mode.IntProperty);

			// Only in Splitless mode are purge time and gas saver time checked against the
			// sampling end, each through a CheckHigher call.
			if (newMode == (int)Inlet_Method_Enums.Mode.Splitless)
			{
				Preflighting.CheckHigher(m_DdkDevicePointer, pgmContext, m_PurgeTime.DoubleProperty, m_SamplingEnd.DoubleProperty);
				Preflighting.CheckHigher(m_DdkDevicePointer, pgmContext, m_GasSaverTime.DoubleProperty, m_SamplingEnd.DoubleProperty);
			}
		}
		#endregion
	}
}
