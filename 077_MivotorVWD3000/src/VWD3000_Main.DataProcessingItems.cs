/*
 * Builds the detector's data-processing settings, test results and dark-current command on the
 * Device object, and wires their change handlers, all within one method. Each property gets a DDK
 * type holding its range, decimals, unit or named values, then an audit level, a symbol-table
 * visibility and, for writable settings, an OnSetProperty handler defined elsewhere in the class.
 * Queries on Driver.Cfg decide what shows and how far limits reach. A VWD3100 hides channels B to
 * D. The debug-info flag reveals the IIR coefficients and baseline signals. The lamp flags reveal
 * the dark-current corrections. The model and rate flags set the data-rate and step bounds. The
 * method also hooks the Device preflight and batch-preflight events, and the m_ fields it fills
 * are what the handlers in the rest of the partial class read and update.
 */
using Mivotor.Chromeleon.Symbols;
using Mivotor.VWD3000.Properties;
using System;

namespace Mivotor.VWD3000
{
	internal partial class VWD3000_Main
	{
		/// <summary>
		/// Reads Driver.Cfg and Device, so both must exist before this runs. Every hookup uses +=,
		/// so calling the method a second time would attach each handler again on top of the first.
		/// </summary>
		internal void CreateDataProcessingItems()
		{
			// One converter supplies every unit name taken from the physical-unit table below;
			// only the baseline signals further down use literal unit text instead.
			CmHelpers.UnitConversion unitConv = new CmHelpers.UnitConversion();

			// TimeConstant
			ITypeDouble timeConstantType = DDK.CreateDouble( 0.0, 4.545454545454545, 2 );
			// The third CreateDouble argument is the number of decimals, so the time constant is
			// held to two places between 0 and its upper bound.
			timeConstantType.Unit = unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eStChromTimeSecond );	// second

			m_prop_responseTime = Device.CreateProperty("TimeConstant", Properties.Resources.hidTimeConstant, timeConstantType);
			// Seeds 1.0 s, inside the range, before On_ResponseTime is attached, so this start
			// value is not passed to that handler. TimeConstant keeps the default audit level,
			// while most neighbouring settings set AuditLevel.Off.
			m_prop_responseTime.Update(1.0);
		
			m_prop_responseTime.OnSetProperty += On_ResponseTime;

			// Time Constant Factor
			ITypeDouble timeConstantFactorType =  DDK.CreateDouble(0.0, 2.0, 2 );
			// Factor between 0.0 and 2.0 with two decimals; no start value is given here, unlike
			// TimeConstant.
			m_prop_tcFactor = Device.CreateProperty("TcFactor", Properties.Resources.hidTcFactor, timeConstantFactorType );
			m_prop_tcFactor.AuditLevel = AuditLevel.Off;
			m_prop_tcFactor.OnSetProperty += On_TcFactor;

           // For debugging
            ITypeDouble iirCoefficientType = DDK.CreateDouble(Double.MinValue, Double.MaxValue, 12);
                        
            // Two arrays of 11 coefficient properties named a_0..a_10 and b_0..b_10. The count 11
            // appears in both allocations and both loop bounds, so all four must change together.
            m_prop_iirCoefficientsA = new IDoubleProperty[11];
            m_prop_iirCoefficientsB = new IDoubleProperty[11];
            
            for (int i=0; i < 11; i++)
            {
                // All 22 coefficient properties share one type object spanning the full double
                // range with 12 decimals, so any finite double value is within range.
                m_prop_iirCoefficientsA[i] = Device.CreateProperty("a_" + i, "a_" + i, iirCoefficientType);
                // Hidden unless the additional debug info option is configured. Both loops attach
                // the same On_IIRCoefficient, so that handler receives set requests for a and b
                // coefficients alike.
                m_prop_iirCoefficientsA[i].ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
                m_prop_iirCoefficientsA[i].AuditLevel = AuditLevel.Off;                            
                m_prop_iirCoefficientsA[i].OnSetProperty += On_IIRCoefficient;
            }

            for (int i=0; i < 11; i++)
            {
                m_prop_iirCoefficientsB[i] = Device.CreateProperty("b_" + i, "b_" + i, iirCoefficientType);
                m_prop_iirCoefficientsB[i].ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
                m_prop_iirCoefficientsB[i].AuditLevel = AuditLevel.Off;                
                m_prop_iirCoefficientsB[i].OnSetProperty += On_IIRCoefficient;
            }


			ITypeInt adcIntegrationTimeType					= DDK.CreateInt( 1000, 63500 );	// 1 ... 63.5 ms
			adcIntegrationTimeType.Unit						= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTimeMicrosecond );					// Mikroseconds
			// Each channel A to D gets a pair: the plain integration-time property with its own
			// set handler, and an _AR twin with the same range but no handler attached here. A
			// fresh type object is built before each property.
			m_prop_20 = Device.CreateProperty("AdcIntegrationTime_A", Properties.Resources.hidAdcIntegrationTime_A,  adcIntegrationTimeType	);
			m_prop_20.AuditLevel = AuditLevel.Off;										         
			m_prop_20.OnSetProperty += On_20;
			adcIntegrationTimeType							= DDK.CreateInt( 1000, 63500 );	// 1 ... 63.5 ms
			adcIntegrationTimeType.Unit						= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTimeMicrosecond );					// Mikroseconds
			m_prop_230 = Device.CreateProperty("AdcIntegrationTime_A_AR", Properties.Resources.hidAdcIntegrationTime_A_AR,  adcIntegrationTimeType	);
			m_prop_230.AuditLevel = AuditLevel.Off;										         

			adcIntegrationTimeType							= DDK.CreateInt( 1000, 63500 );	// 1 ... 63.5 ms
			adcIntegrationTimeType.Unit						= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTimeMicrosecond );					// Mikroseconds
			m_prop_21 = Device.CreateProperty("AdcIntegrationTime_B", Properties.Resources.hidAdcIntegrationTime_B, adcIntegrationTimeType	);
			// On a VWD3100, channels B, C and D are hidden from the symbol table, while channel A
			// stays visible on every model. The same check repeats for every B to D property,
			// including the _AR twins and the averaging properties below.
			m_prop_21.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_21.AuditLevel = AuditLevel.Off;
			m_prop_21.OnSetProperty += On_21;
			adcIntegrationTimeType							= DDK.CreateInt( 1000, 63500 );	// 1 ... 63.5 ms
			adcIntegrationTimeType.Unit						= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTimeMicrosecond );					// Mikroseconds
			m_prop_231 = Device.CreateProperty("AdcIntegrationTime_B_AR", Properties.Resources.hidAdcIntegrationTime_B_AR, adcIntegrationTimeType );
			m_prop_231.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_231.AuditLevel = AuditLevel.Off;

			adcIntegrationTimeType							= DDK.CreateInt( 1000, 63500 );	// 1 ... 63.5 ms
			adcIntegrationTimeType.Unit						= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTimeMicrosecond );					// Mikroseconds
			m_prop_22 = Device.CreateProperty("AdcIntegrationTime_C", Properties.Resources.hidAdcIntegrationTime_C, adcIntegrationTimeType	);
			m_prop_22.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_22.AuditLevel = AuditLevel.Off;
			m_prop_22.OnSetProperty += On_22;
			adcIntegrationTimeType							= DDK.CreateInt( 1000, 63500 );	// 1 ... 63.5 ms
			adcIntegrationTimeType.Unit						= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTimeMicrosecond );					// Mikroseconds
			m_prop_232 = Device.CreateProperty("AdcIntegrationTime_C_AR", Properties.Resources.hidAdcIntegrationTime_C_AR, adcIntegrationTimeType );
			m_prop_232.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_232.AuditLevel = AuditLevel.Off;

			adcIntegrationTimeType							= DDK.CreateInt( 1000, 63500 );	// 1 ... 63.5 ms
			adcIntegrationTimeType.Unit						= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTimeMicrosecond );					// Mikroseconds
			m_prop_23 = Device.CreateProperty("AdcIntegrationTime_D", Properties.Resources.hidAdcIntegrationTime_D, adcIntegrationTimeType	);
			m_prop_23.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_23.AuditLevel = AuditLevel.Off;
			m_prop_23.OnSetProperty += On_23;
			adcIntegrationTimeType							= DDK.CreateInt( 1000, 63500 );	// 1 ... 63.5 ms
			adcIntegrationTimeType.Unit						= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTimeMicrosecond );					// Mikroseconds
			m_prop_233 = Device.CreateProperty("AdcIntegrationTime_D_AR", Properties.Resources.hidAdcIntegrationTime_D_AR, adcIntegrationTimeType );
			m_prop_233.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_233.AuditLevel = AuditLevel.Off;

			ITypeInt averageType = DDK.CreateInt( 0, 255 );	// 0...255 Records
			// AdcAverage has no channel suffix and its own handler, On_24, next to the per-channel
			// A to D versions. Only the per-channel B to D ones depend on the VWD3100 check.
			m_prop_24 = Device.CreateProperty("AdcAverage", Properties.Resources.hidAdcAverage, averageType );
			m_prop_24.AuditLevel = AuditLevel.Off;
			m_prop_24.OnSetProperty += On_24;

			averageType = DDK.CreateInt( 0, 255 );	// 0...255 Records
			// The channel A pair stays visible on every model, like its integration-time pair
			// above; the _AR twin again has no handler.
			m_prop_24A = Device.CreateProperty("AdcAverage_A", Properties.Resources.hidAdcAverage_A, averageType );
			m_prop_24A.AuditLevel = AuditLevel.Off;
			m_prop_24A.OnSetProperty += On_24A;
			averageType = DDK.CreateInt( 0, 255 );	// 0...255 Records
			m_prop_234 = Device.CreateProperty("AdcAverage_A_AR", Properties.Resources.hidAdcAverage_A_AR, averageType );
			m_prop_234.AuditLevel = AuditLevel.Off;

			averageType = DDK.CreateInt( 0, 255 );	// 0...255 Records
			m_prop_24B = Device.CreateProperty("AdcAverage_B", Properties.Resources.hidAdcAverage_B, averageType );
			m_prop_24B.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_24B.AuditLevel = AuditLevel.Off;
			m_prop_24B.OnSetProperty += On_24B;
			averageType = DDK.CreateInt( 0, 255 );	// 0...255 Records
			m_prop_235 = Device.CreateProperty("AdcAverage_B_AR", Properties.Resources.hidAdcAverage_B_AR, averageType );
			m_prop_235.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_235.AuditLevel = AuditLevel.Off;

			averageType = DDK.CreateInt( 0, 255 );	// 0...255 Records
			m_prop_24C = Device.CreateProperty("AdcAverage_C", Properties.Resources.hidAdcAverage_C, averageType );
			m_prop_24C.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_24C.AuditLevel = AuditLevel.Off;
			m_prop_24C.OnSetProperty += On_24C;
			averageType = DDK.CreateInt( 0, 255 );	// 0...255 Records
			m_prop_236 = Device.CreateProperty("AdcAverage_C_AR", Properties.Resources.hidAdcAverage_C_AR, averageType );
			m_prop_236.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_236.AuditLevel = AuditLevel.Off;

			averageType = DDK.CreateInt( 0, 255 );	// 0...255 Records
			m_prop_24D = Device.CreateProperty("AdcAverage_D", Properties.Resources.hidAdcAverage_D, averageType );
			m_prop_24D.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_24D.AuditLevel = AuditLevel.Off;
			m_prop_24D.OnSetProperty += On_24D;
			averageType = DDK.CreateInt( 0, 255 );	// 0...255 Records
			m_prop_237 = Device.CreateProperty("AdcAverage_D_AR", Properties.Resources.hidAdcAverage_D_AR, averageType );
			m_prop_237.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_237.AuditLevel = AuditLevel.Off;

			// The range -1..3 holds exactly the five named values below, so every allowed integer
			// has a name; adding a mode means widening this range as well as naming the new value.
			ITypeInt adcType = DDK.CreateInt( -1, 3 );
			adcType.AddNamedValue("Test", -1);
			adcType.AddNamedValue("Standard", 0);

			adcType.AddNamedValue("StandardAutoranging", 1);
			adcType.AddNamedValue("Service", 2);

			adcType.AddNamedValue("ServiceAutoranging", 3);

			m_prop_25 = Device.CreateProperty("AdcMode", Properties.Resources.hidAdcMode, adcType );
			m_prop_25.AuditLevel = AuditLevel.Off;
			m_prop_25.OnSetProperty += On_25;

			// CycleTime and MinimumCycleTime share the 0 to 4000 ms range and the VWD3100 hiding
			// rule, but only CycleTime gets a set handler here.
			ITypeInt intTimeType				= DDK.CreateInt( 0, 4000 );	// 0 ... 4000 ms
			intTimeType.Unit					= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTimeMillisecond );		// Millisecond

			// Cycletime
			m_prop_42 = Device.CreateProperty("CycleTime", Properties.Resources.hidCycleTime, intTimeType );
			m_prop_42.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_42.AuditLevel	= AuditLevel.Off;
			m_prop_42.OnSetProperty += On_42;
		
			// Minimumcycletime
			intTimeType							= DDK.CreateInt( 0, 4000 );	// 0 ... 4000 ms
			intTimeType.Unit					= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTimeMillisecond );		// Millisecond
			m_prop_43 = Device.CreateProperty("MinimumCycleTime", Properties.Resources.hidMinimumCycleTime, intTimeType );
			m_prop_43.ExcludeFromSymbolTable  = this.Driver.Cfg.IsVWD3100();
			m_prop_43.AuditLevel	= AuditLevel.Off;

			// Acquisitionmode
			ITypeInt modeType = DDK.CreateInt(0, 2);
			// Range 0..2 matches the three names exactly; no set handler is attached to Mode here.
			modeType.AddNamedValue("Single", 0);
			modeType.AddNamedValue("Multi", 1);
			modeType.AddNamedValue("Scan", 2);

			m_prop_65 = Device.CreateProperty("Mode", Properties.Resources.hidMode, modeType);
			m_prop_65.AuditLevel						= AuditLevel.Off;

			// Besides the property handlers, these preflight and batch-preflight subscriptions are
			// the only Device events this method hooks.
			Device.OnPreflightSync						+= On_PreflightSync;
			Device.OnPreflightEnd						+= On_PreflightEnd;
			Device.OnTransferPreflightToRun				+= On_PreflightToRun;

			Device.OnBatchPreflightBegin				+= On_BatchPreflightBegin;
			Device.OnBatchPreflightEnd					+= On_BatchPreflightEnd;
			Device.OnBatchPreflightEmergencyProgram		+= Device_OnBatchPreflightEmergencyProgram;
			Device.OnBatchPreflightPowerFailureProgram	+= Device_OnBatchPreflightPowerFailureProgram;
			Device.OnBatchPreflightStandAloneProgram	+= Device_OnBatchPreflightStandAloneProgram;
			Device.OnBatchPreflightSample				+= Device_OnBatchPreflightSample;


			// DCR
			double maximumDataRate = 20.0;

			// The checks run in order and each match overwrites the earlier value, so the last
			// matching flag wins. A VWD3400 with neither flag gets 100 Hz. Any model with
			// Allows200Hz gets 200 Hz, even if Allows100Hz is also set. Otherwise the 20 Hz
			// default stays.
			if (this.Driver.Cfg.IsVWD3400())
			{
			    maximumDataRate = 100.0;
			}
			if (this.Driver.Cfg.Allows100Hz())
			{
			    maximumDataRate = 100.0;
			}
			if (this.Driver.Cfg.Allows200Hz()) 
			{               
				maximumDataRate = 200.0;
			}

			// One decimal; the lower bound is 0.2 Hz on every model.
			ITypeDouble dataRateType						= DDK.CreateDouble( 0.2, maximumDataRate, 1 );	// 0.2 ... 20, 100 or 200 Hz
			dataRateType.Unit								= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitMultiplierHertz );				// hertz
			m_prop_DCR = Device.CreateProperty("Data_Collection_Rate", Properties.Resources.hidData_Collection_Rate,  dataRateType );
			// The 1.0 Hz start value lies inside the range on every model, since the bounds are
			// 0.2 and at least 20.
			m_prop_DCR.Update( 1.0 );

			// This is the only property here audited on value change; the others set
			// AuditLevel.Off, apart from TimeConstant, which keeps the default.
			m_prop_DCR.AuditLevel							= AuditLevel.OnValueChange;
			m_prop_DCR.OnSetProperty						+= On_DCR;

			// DataCollectionRate
			int minStepSize = 50;
			// Repeats the rate checks in the same order with the same overrides. The minimum step
			// in milliseconds is the period of the highest rate: 1000/20 = 50, 1000/100 = 10,
			// 1000/200 = 5. If one sequence of checks changes, the other has to change with it.
			if (this.Driver.Cfg.IsVWD3400())
			{
				minStepSize = 10;
			}
						
			if (this.Driver.Cfg.Allows100Hz()) 
			{
				minStepSize = 10;
			}
			if (this.Driver.Cfg.Allows200Hz())
			{               
				minStepSize = 5;
			}

			// The upper bound of 5000 ms is the period of the 0.2 Hz minimum rate (1000 / 0.2 =
			// 5000).
			ITypeInt dataCollectionRateType = DDK.CreateInt( minStepSize, 5000 );
			dataCollectionRateType.Unit = unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTimeMillisecond );		// Millisecond
			m_prop_66 = Device.CreateProperty("DataCollectionStep", Properties.Resources.hidDataCollectionStep, dataCollectionRateType );
			m_prop_66.AuditLevel						= AuditLevel.Off;
			m_prop_66.OnSetProperty						+= On_66;

			// AdcIntegrationTimeSingle
			ITypeInt intIntTimeSingleType				= DDK.CreateInt( 1000, 63500 );		// 1 ... 63.5 ms
			intIntTimeSingleType.Unit					= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTimeMicrosecond );	// Mikroseconds
			// Uses the same 1 to 63.5 ms range as the per-channel integration times, visible on
			// every model; its handler is On_67.
			m_prop_TIntSingle = Device.CreateProperty("AdcIntegrationTime_Single", Properties.Resources.hidAdcIntegrationTime_Single, intIntTimeSingleType );
			m_prop_TIntSingle.AuditLevel				= AuditLevel.Off;
			m_prop_TIntSingle.OnSetProperty				+= On_67;

			// Signals
			ITypeInt signal = DDK.CreateInt( 
				-int.MaxValue, 
				int.MaxValue );	
			// Values are whole numbers counted in steps of 1e-8 TR, so a stored 50000000 means 0.5
			// TR. The lower bound is -int.MaxValue, one above int.MinValue, which keeps the range
			// symmetric.
			signal.Unit									= "1e-8 TR";
			m_prop_160 = Device.CreateProperty( "BaselineTransmittance_A",
				Properties.Resources.hidBaselineTransmittance_A, signal );
			// Baseline values for every channel show only when the additional debug info option is
			// configured, the same rule the IIR coefficients follow.
			m_prop_160.ExcludeFromSymbolTable			= !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
			m_prop_160.AuditLevel						= AuditLevel.Off;
			signal										= DDK.CreateInt( 
				-int.MaxValue, 
				int.MaxValue );	
			signal.Unit									= "1e-8 TR";
			m_prop_161 = Device.CreateProperty( "BaselineTransmittance_B",
				Properties.Resources.hidBaselineTransmittance_B, signal );
			m_prop_161.ExcludeFromSymbolTable			= !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
			m_prop_161.AuditLevel						= AuditLevel.Off;
			signal										= DDK.CreateInt( 
				-int.MaxValue, 
				int.MaxValue );	
			signal.Unit									= "1e-8 TR";
			m_prop_162 = Device.CreateProperty( "BaselineTransmittance_C",
				Properties.Resources.hidBaselineTransmittance_C, signal );
			m_prop_162.ExcludeFromSymbolTable			= !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
			m_prop_162.AuditLevel						= AuditLevel.Off;
			signal										= DDK.CreateInt( 
				-int.MaxValue, 
				int.MaxValue );	
			signal.Unit									= "1e-8 TR";
			m_prop_163 = Device.CreateProperty( "BaselineTransmittance_D",
				Properties.Resources.hidBaselineTransmittance_D, signal );
			m_prop_163.ExcludeFromSymbolTable			= !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
			m_prop_163.AuditLevel						= AuditLevel.Off;

			// Absorbance
			signal										= DDK.CreateInt( 
				-int.MaxValue, 
				int.MaxValue );	
			// Same integer scheme in steps of 1e-8 AU: a stored 100000000 means 1 AU, and
			// -25000000 means -0.25 AU.
			signal.Unit									= "1e-8 AU";
			m_prop_164 = Device.CreateProperty( "BaselineAbsorbance_A",
				Properties.Resources.hidBaselineAbsorbance_A, signal );
			m_prop_164.ExcludeFromSymbolTable			= !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
			m_prop_164.AuditLevel						= AuditLevel.Off;
			signal										= DDK.CreateInt( 
				-int.MaxValue, 
				int.MaxValue );	
			signal.Unit									= "1e-8 AU";
			m_prop_165 = Device.CreateProperty( "BaselineAbsorbance_B",
				Properties.Resources.hidBaselineAbsorbance_B, signal );
			m_prop_165.ExcludeFromSymbolTable			= !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
			m_prop_165.AuditLevel						= AuditLevel.Off;
			signal										= DDK.CreateInt( 
				-int.MaxValue, 
				int.MaxValue );	
			signal.Unit									= "1e-8 AU";
			m_prop_166 = Device.CreateProperty( "BaselineAbsorbance_C",
				Properties.Resources.hidBaselineAbsorbance_C, signal );
			m_prop_166.ExcludeFromSymbolTable			= !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
			m_prop_166.AuditLevel						= AuditLevel.Off;
			signal										= DDK.CreateInt( 
				-int.MaxValue, 
				int.MaxValue );	
			signal.Unit									= "1e-8 AU";
			m_prop_167 = Device.CreateProperty( "BaselineAbsorbance_D",
				Properties.Resources.hidBaselineAbsorbance_D, signal );
			m_prop_167.ExcludeFromSymbolTable			= !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
			m_prop_167.AuditLevel						= AuditLevel.Off;

			// Befehle
			m_cmd_RDSDC = Device.CreateCommand( "RunDarkCurrentDetermination", Properties.Resources.hidRunDarkCurrentDetermination );
			// The command has audit Off and its handler is On_RDSDC. ImmediateNotReady is also set
			// to true for it.
			m_cmd_RDSDC.AuditLevel						= AuditLevel.Off;
			m_cmd_RDSDC.OnCommand						+= On_RDSDC;
			m_cmd_RDSDC.ImmediateNotReady				= true;

			// Dark Current Results
			ITypeInt darkCurrent						= DDK.CreateInt( 0, UInt16.MaxValue );
			// Measurement and reference dark currents each span 0..65535, the full UInt16 range;
			// neither has a handler or a start value.
			m_prop_169 = Device.CreateProperty( "DarkCurrentMeasurement", Properties.Resources.hidDarkCurrentMeasurement, darkCurrent );
			m_prop_169.AuditLevel						= AuditLevel.Off;

			ITypeInt darkCurrentReference				= DDK.CreateInt( 0, UInt16.MaxValue );
			m_prop_170 = Device.CreateProperty( "DarkCurrentReference", Properties.Resources.hidDarkCurrentReference, darkCurrentReference );
			m_prop_170.AuditLevel						= AuditLevel.Off;


			// Corrections span -2000..2000. The UV version is hidden unless a UV lamp is
			// configured, the VIS version unless a VIS lamp is configured, and the Both version
			// has no visibility rule, so it shows on every configuration.
			ITypeInt currentLightLevelCorrection		= DDK.CreateInt( -2000, 2000 );
			m_prop_176 = Device.CreateProperty( "DarkCurrentCorrectionUv", Properties.Resources.hidDarkCurrentCorrectionUv, currentLightLevelCorrection );
			m_prop_176.AuditLevel						= AuditLevel.Off;
			m_prop_176.OnSetProperty					+= On_176;
			m_prop_176.ExcludeFromSymbolTable			= !this.Driver.Cfg.IsUVLampConfigured();

			currentLightLevelCorrection					= DDK.CreateInt( -2000, 2000 );
			m_prop_177 = Device.CreateProperty( "DarkCurrentCorrectionVis", Properties.Resources.hidDarkCurrentCorrectionVis, currentLightLevelCorrection );
			m_prop_177.AuditLevel						= AuditLevel.Off;
			m_prop_177.OnSetProperty					+= On_177;
			m_prop_177.ExcludeFromSymbolTable			= !this.Driver.Cfg.IsVISLampConfigured();

			currentLightLevelCorrection					= DDK.CreateInt( -2000, 2000 );
			m_prop_218 = Device.CreateProperty( "DarkCurrentCorrectionBoth", Properties.Resources.hidDarkCurrentCorrectionBoth, currentLightLevelCorrection );
			m_prop_218.AuditLevel						= AuditLevel.Off;
			m_prop_218.OnSetProperty					+= On_218;

			// Slopes are doubles from -0.32767 to 0.32768 with five decimals, the smallest step
			// being 0.00001; the unit comes from the converter's Celsius entry.
			ITypeDouble boardTemperature				= DDK.CreateDouble( -0.32767, 0.32768, 5 );
			boardTemperature.Unit						= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTemperatureCelsius);
			m_prop_223 = Device.CreateProperty( "DarkCurrentSlopeMeasurement", Properties.Resources.hidDarkCurrentSlopeMeasurement, boardTemperature );
			m_prop_223.AuditLevel						= AuditLevel.Off;

			boardTemperature							= DDK.CreateDouble( -0.32767, 0.32768, 5 );
			boardTemperature.Unit						= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eUnitTemperatureCelsius);
			m_prop_224 = Device.CreateProperty( "DarkCurrentSlopeReference", Properties.Resources.hidDarkCurrentSlopeReference, boardTemperature );
			m_prop_224.AuditLevel						= AuditLevel.Off;

			// ADCTests
			ITypeInt testType							= DDK.CreateInt( 0, 1048575 );
			// Means span 0..1048575 (2^20 − 1), A/B differences span ±1048575, and noise values
			// are doubles up to 10485750.0, ten times the mean's maximum, with one decimal.
			testType.Unit								= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eStChromUnitCounts);	//"Counts";
			m_prop_180 = Device.CreateProperty( "ADCTestRefMean",
				Properties.Resources.hidADCTestRefMean, testType );
			m_prop_180.AuditLevel						= AuditLevel.Off;
			testType									= DDK.CreateInt( -1048575, 1048575 );
			testType.Unit								= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eStChromUnitCounts);	//"Counts";
			// Reference and measurement each get the same four results: mean, A/B difference, A
			// noise and B noise, giving eight properties with no set handlers.
			m_prop_181 = Device.CreateProperty( "ADCTestRefABDiff",
				Properties.Resources.hidADCTestRefABDiff, testType );
			m_prop_181.AuditLevel						= AuditLevel.Off;
			ITypeDouble testDouble						= DDK.CreateDouble( 0.0, 10485750.0, 1 );
			testDouble.Unit								= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eStChromUnitCounts);	//"Counts";
			m_prop_182 = Device.CreateProperty( "ADCTestRefANoise",
				Properties.Resources.hidADCTestRefANoise, testDouble );
			m_prop_182.AuditLevel						= AuditLevel.Off;
			testDouble									= DDK.CreateDouble( 0.0, 10485750.0, 1 );
			testDouble.Unit								= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eStChromUnitCounts);	//"Counts";
			m_prop_183 = Device.CreateProperty( "ADCTestRefBNoise",
				Properties.Resources.hidADCTestRefBNoise, testDouble );
			m_prop_183.AuditLevel						= AuditLevel.Off;
			testType									= DDK.CreateInt( 0, 1048575 );
			testType.Unit								= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eStChromUnitCounts);	//"Counts";
			m_prop_184 = Device.CreateProperty( "ADCTestMeasmMean",
				Properties.Resources.hidADCTestMeasmMean, testType );
			m_prop_184.AuditLevel						= AuditLevel.Off;
			testType									= DDK.CreateInt( -1048575, 1048575 );
			testType.Unit								= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eStChromUnitCounts);	//"Counts";
			m_prop_185 = Device.CreateProperty( "ADCTestMeasmABDiff",
				Properties.Resources.hidADCTestMeasmABDiff, testType );
			m_prop_185.AuditLevel						= AuditLevel.Off;
			testDouble									= DDK.CreateDouble( 0.0, 10485750.0, 1 );
			testDouble.Unit								= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eStChromUnitCounts);	//"Counts";
			m_prop_186 = Device.CreateProperty( "ADCTestMeasmANoise",
				Properties.Resources.hidADCTestMeasmANoise, testDouble );
			m_prop_186.AuditLevel						= AuditLevel.Off;
			testDouble									= DDK.CreateDouble( 0.0, 10485750.0, 1 );
			testDouble.Unit								= unitConv.PhysUnitName( CmHelpers.UnitConversion.PhysUnitEnum.eStChromUnitCounts);	//"Counts";
			m_prop_187 = Device.CreateProperty( "ADCTestMeasmBNoise",
				Properties.Resources.hidADCTestMeasmBNoise, testDouble );
			m_prop_187.AuditLevel						= AuditLevel.Off;

			// Dark current limit and window

			ITypeInt darkCurrentLimitType	= DDK.CreateInt( 0, 1000 );
			// Both settings get their start values straight after creation, 600 within 0..1000 and
			// 4000 within 0..5000; no handlers are attached.
			m_prop_DarkCurrentLimit	= Device.CreateProperty( "DarkCurrentLimit",
				Properties.Resources.hidDarkCurrentLimit, darkCurrentLimitType );
			m_prop_DarkCurrentLimit.Update( 600 );
			m_prop_DarkCurrentLimit.AuditLevel			= AuditLevel.Off;

			ITypeInt darkCurrentWindowType	= DDK.CreateInt( 0, 5000 );
			m_prop_DarkCurrentWindow	= Device.CreateProperty( "DarkCurrentWindow",
				Properties.Resources.hidDarkCurrentWindow, darkCurrentWindowType );
			m_prop_DarkCurrentWindow.Update( 4000 );
			m_prop_DarkCurrentWindow.AuditLevel			= AuditLevel.Off;

			// Each SO attenuation limit exists twice, as text and as a number, seeded with the
			// same value, "5" and 5.0. Nothing in this method links the two afterwards.
			ITypeString so1AttenuationLimitStrType		= DDK.CreateString( 2 );
			m_prop_SO1AttenuationLimitString = Device.CreateProperty( "SO1AttenuationLimitString",
				Properties.Resources.hidSO1AttenuationLimitString, so1AttenuationLimitStrType );
			m_prop_SO1AttenuationLimitString.Update( "5" );
			m_prop_SO1AttenuationLimitString.AuditLevel	= AuditLevel.Off;

			ITypeDouble so1AttenuationLimitType			= DDK.CreateDouble( 0, 10.0, 1 );
			// Numeric limit from 0 to 10 with one decimal; its start value matches the text twin
			// above.
			m_prop_SO1AttenuationLimit = Device.CreateProperty( "SO1AttenuationLimit",
				Properties.Resources.hidSO1AttenuationLimit, so1AttenuationLimitType );
			m_prop_SO1AttenuationLimit.Update( 5.0 );
			m_prop_SO1AttenuationLimit.AuditLevel		= AuditLevel.Off;

			ITypeDouble so1TransmissionLimitType		= DDK.CreateDouble( 0.0, 100.0, 1 );
			// Transmission limits span 0..100 with one decimal; SO1 starts at 80.0 and SO2 at
			// 90.0.
			m_prop_SO1TransmissionLimit = Device.CreateProperty( "SO1TransmissionLimit",
				Properties.Resources.hidSO1TransmissionLimit, so1TransmissionLimitType );
			m_prop_SO1TransmissionLimit.Update( 80.0 );
			m_prop_SO1TransmissionLimit.AuditLevel		= AuditLevel.Off;

			ITypeString so2AttenuationLimitStrType		= DDK.CreateString( 2 );
			// SO2 repeats the SO1 pattern: a text limit and a numeric limit both seeded with 5,
			// then its own transmission limit.
			m_prop_SO2AttenuationLimitString = Device.CreateProperty( "SO2AttenuationLimitString",
				Properties.Resources.hidSO2AttenuationLimitString, so2AttenuationLimitStrType );
			m_prop_SO2AttenuationLimitString.Update( "5" );
			m_prop_SO2AttenuationLimitString.AuditLevel	= AuditLevel.Off;
            
			ITypeDouble so2AttenuationLimitType			= DDK.CreateDouble( 0, 10.0, 1 );
			m_prop_SO2AttenuationLimit = Device.CreateProperty( "SO2AttenuationLimit",
				Properties.Resources.hidSO2AttenuationLimit, so2AttenuationLimitType );
			m_prop_SO2AttenuationLimit.Update( 5.0 );
			m_prop_SO2AttenuationLimit.AuditLevel		= AuditLevel.Off;

			ITypeDouble so2TransmissionLimitType		= DDK.CreateDouble( 0.0, 100.0, 1 );
			m_prop_SO2TransmissionLimit = Device.CreateProperty( "SO2TransmissionLimit",
				Properties.Resources.hidSO2TransmissionLimit, so2TransmissionLimitType );
			m_prop_SO2TransmissionLimit.Update( 90.0 );
			m_prop_SO2TransmissionLimit.AuditLevel		= AuditLevel.Off;
		}
	}
}
