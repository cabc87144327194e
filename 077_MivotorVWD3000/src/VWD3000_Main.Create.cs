/*
 * Builds the Chromeleon symbol tree for the detector. The constructor only keeps the driver and
 * sets m_auditStandby, so Create must run before anything else touches m_dev. Create makes the
 * device, hooks broadcast messages, adds a spectrum writer and two spectrum scans, sets the model
 * number from the configuration, and then calls the Create*Items group methods in a fixed order.
 * Each group method registers commands and properties on m_dev. For each one it picks a value type
 * with its range, named values and unit, an audit level, and the handler that runs when a client
 * sets the property or starts the command.
 */
using System;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;
using CmHelpers;
using Mivotor.VWD3000.Properties;
using System.Xml.XPath;

namespace Mivotor.VWD3000 {
	partial class VWD3000_Main {

		#region ----- Construction and destruction --------

		/// <summary>
		/// Stores the driver and turns the standby audit flag on; no device symbols exist until
		/// Create is called.
		/// </summary>
		public VWD3000_Main (Driver driver) {
			m_driver = driver;
			m_auditStandby = true;
		}

		#endregion ----- Construction and destruction --------

		#region ----- Method : ExecWorkflow -----
		
		/// <summary>
		/// Allocated with 21 slots when the instance is constructed, so indexes 0 to 20 are valid.
		/// </summary>
		private string[] m_firmwarePropertyBuffer = new string[21];

		public void Create(IDDK ddk, string deviceName)
		{
			m_ddk = ddk;
			// m_dev must be assigned here before any of the Create*Items calls below, since each
			// of them registers its symbols on it.
			m_dev = DDK.CreateDevice(deviceName, Resources.hidUV);
			m_dev.OnBroadcast += new BroadcastEventHandler(OnBroadcast);		// Method "OnBroadcast" will be called if a message from the Chromeleon service is received
			
			//workaround to change list of allowed driver communication commands
			IAttributeDefinition myDev = m_dev as IAttributeDefinition;
			// Registers the CommunicationCommands attribute with a char value of 0, through the
			// attribute interface obtained by casting m_dev.
			myDev.AddSmall((short)Attribute.CommunicationCommands, (char)0);
			
			// One spectrum writer and two separate scan objects, m_scanBL and m_scan, are created
			// once per device.
			m_spec = m_dev.CreateSpectrumWriter();
			m_scanBL = new SpectrumScan();
			m_scan = new SpectrumScan();
			
			ITypeString t9  = DDK.CreateString(  9);

		    // The 9-character string type is large enough for either 8-character model string set
		    // below.
		    m_prop_modelNo = m_dev.CreateStandardProperty (StandardPropertyID.ModelNo, t9);
            // Any configuration for which IsVWD3100 returns false is reported as VWD-3400.
            if (this.Driver.Cfg.IsVWD3100())   
			{
				m_prop_modelNo.Update ("VWD-3100");
			} 
			else 
			{
				m_prop_modelNo.Update ("VWD-3400");
			}
			
			ITypeString t19 = DDK.CreateString ( 19);
            // ModelVariant gets a 19-character string type, with no initial value or set handler
            // here.
            m_prop_0 = m_dev.CreateProperty("ModelVariant", Resources.hid_ModelVariant, t19);
            
			// The order of these calls fixes the order in which the groups of symbols are added to
			// the device.
			CreateVisLampItems();
			CreateUvLampItems();
			CreateAutozeroItems();
			CreateControlItems();
			CreateDataProcessingItems();
			CreateCalibrationItems();
			CreateScanItems();
			CreateInfoItems();
			CreateTemperatureItems();
			CreateAnalogOutItems();
			CreateServiceLevelItems();
			CreatePredictivePerformanceItems();
		}

		internal void CreateAutozeroItems(){
			// Autozero keeps the default audit level, while AZD and AZT below are raised to
			// ReportHigh; all three set ImmediateNotReady.
			m_cmd_Autozero = m_dev.CreateCommand ("Autozero", Resources.hidAutozero);
			m_cmd_Autozero.OnCommand += new CommandEventHandler(On_Autozero);
			//Fix for L2HW-12540 - Failed behavior check after power failure
			m_cmd_Autozero.ImmediateNotReady = true;
			
			m_cmd_AZD = m_dev.CreateCommand ("AZD", Resources.hidAZD);
			m_cmd_AZD.AuditLevel = AuditLevel.ReportHigh;
			m_cmd_AZD.OnCommand += new CommandEventHandler(On_AZD);
			//Fix for L2HW-12540 - Fallied behavior check after power failure
			m_cmd_AZD.ImmediateNotReady = true;
			
			m_cmd_AZT = m_dev.CreateCommand ("AZT", Resources.hidAZT);
			m_cmd_AZT.AuditLevel = AuditLevel.ReportHigh;
			m_cmd_AZT.OnCommand += new CommandEventHandler(On_AZT);
			//Fix for L2HW-12540 - Failed behavior check after power failure
			m_cmd_AZT.ImmediateNotReady = true;

			// BaselineBehavior is limited to 0 to 2, named Free, Zero and Append.
			ITypeInt t_BaselineBehavior = DDK.CreateInt (0, 2);
			t_BaselineBehavior.AddNamedValue ("Free", 0);
            t_BaselineBehavior.AddNamedValue ("Zero", 1);
            t_BaselineBehavior.AddNamedValue ("Append", 2);
			
			m_prop_BaselineBehavior = m_dev.CreateProperty ("BaselineBehavior", Resources.BaselineBehaviour, t_BaselineBehavior);
			m_prop_BaselineBehavior.AuditLevel = AuditLevel.ReportRegular;
			// Values reach On_BaselineBehavior_PreflightSetProperty as the preflight handler, as
			// well as On_BaselineBehavior_SetProperty when set.
			m_prop_BaselineBehavior.OnPreflightSetProperty += new SetPropertyEventHandler(On_BaselineBehavior_PreflightSetProperty);
			m_prop_BaselineBehavior.OnSetProperty += new SetPropertyEventHandler(On_BaselineBehavior_SetProperty);
			// Starts at 0, the named value Free.
			m_prop_BaselineBehavior.Update(0);
		}

		internal void CreateControlItems(){
			// uc supplies the unit names attached to the LeakDelay, lamp temperature, drift and
			// equilibration types.
			CmHelpers.UnitConversion uc = new CmHelpers.UnitConversion();

			// Four named values describe the standby states, from NoStandby (0) to EnteringStandby
			// (3).
			ITypeInt tstby = DDK.CreateInt (0, 1);
			tstby.AddNamedValue ("NoStandby", 0);	
			tstby.AddNamedValue ("Standby", 1);
			tstby.AddNamedValue ("WakingUp", 2);
			tstby.AddNamedValue ("EnteringStandby", 3);
			
			m_prop_13 = m_dev.CreateProperty ("Standby", Resources.hidStandby, tstby);
			m_prop_13.AuditLevel = AuditLevel.ReportRegular;
			m_prop_13.OnSetProperty += new SetPropertyEventHandler(On_13);

			ITypeInt t8 = DDK.CreateInt (0, 2);
			t8.AddNamedValue ("Disabled", 0);	
			t8.AddNamedValue ("Silent", 1);
			t8.AddNamedValue ("Enabled", 2);

			m_prop_240 = m_dev.CreateProperty ("LeakSensorMode", Resources.hidLeakSensorMode, t8);
			m_prop_240.AuditLevel = AuditLevel.ReportRegular;
			m_prop_240.OnSetProperty += new SetPropertyEventHandler(On_240);

			// LeakDelay accepts 0 to 255, in seconds.
			ITypeInt t9 = DDK.CreateInt (0,  255);
			t9.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.second);
			m_prop_241 = m_dev.CreateProperty ("LeakDelay", Resources.hidLeakDelay, t9);
			m_prop_241.AuditLevel = AuditLevel.ReportRegular;
			m_prop_241.OnSetProperty += new SetPropertyEventHandler(On_241);

			ITypeInt t1 = DDK.CreateInt (0, 3);
			t1.AddNamedValue ("Channel", 0);
			t1.AddNamedValue ("Ratio", 1);
			t1.AddNamedValue ("Absorbance", 2);
            t1.AddNamedValue ("Raw", 3);
			
			m_prop_159 = m_dev.CreateProperty ("DisplayMode", Resources.hidDisplayMode, t1);
			// DisplayMode changes are audited at ReportHighImmediately, unlike the ReportRegular
			// leak, brightness and contrast settings.
			m_prop_159.AuditLevel = AuditLevel.ReportHighImmediately;
			m_prop_159.OnSetProperty += new SetPropertyEventHandler(On_159);

			m_cmd_DCE = m_dev.CreateCommand ("ClearDisplayError", Resources.hidClearDisplayError);
			m_cmd_DCE.AuditLevel = AuditLevel.ReportRegular;
			m_cmd_DCE.OnCommand += new CommandEventHandler(On_DCE);

			// Brightness and Contrast each take an integer from 0 to 100 with no unit.
			ITypeInt t11 = DDK.CreateInt (0, 100);
			m_prop_11 = m_dev.CreateProperty ("Brightness", Resources.hidBrightness, t11);
			m_prop_11.AuditLevel = AuditLevel.ReportRegular;
			m_prop_11.OnSetProperty += new SetPropertyEventHandler(On_11);

			ITypeInt t12 = DDK.CreateInt (0, 100);
			m_prop_12 = m_dev.CreateProperty ("Contrast", Resources.hidContrast, t12);
			m_prop_12.AuditLevel = AuditLevel.ReportRegular;
			m_prop_12.OnSetProperty += new SetPropertyEventHandler(On_12);
			
			m_cmd_IDet = m_dev.CreateCommand ("UpdateLampIntensity", Resources.hidUpdateLampIntensity);
			m_cmd_IDet.AuditLevel = AuditLevel.ReportHighImmediately;
			m_cmd_IDet.OnCommand += new CommandEventHandler(On_IDet);
			m_cmd_IDet.ImmediateNotReady = true;				// Field "ImmediateNotReady" is set to "true" to abort the command with status "notReady" while another uses the device
			// OnPreflight_IDet is attached as the preflight handler alongside On_IDet.
			m_cmd_IDet.OnPreflightCommand +=new CommandEventHandler(OnPreflight_IDet);
			
			
			// Reset uses the DDK's standard command ID instead of a custom name, and like
			// UpdateLampIntensity it sets ImmediateNotReady.
			m_cmd_Reset = m_dev.CreateStandardCommand (StandardCommandID.Reset);
			m_cmd_Reset.AuditLevel = AuditLevel.ReportHighImmediately;
			m_cmd_Reset.OnCommand += new CommandEventHandler(On_Reset);
			m_cmd_Reset.ImmediateNotReady = true;

			m_cmd_SFD = m_dev.CreateCommand ("SetFactoryDefaults", Resources.hidSetFactoryDefaults);
			m_cmd_SFD.AuditLevel = AuditLevel.ReportHighImmediately;
			m_cmd_SFD.OnCommand += new CommandEventHandler(On_SFD);			
			
			ITypeString t179 = DDK.CreateString (7);
            // ReadyCheckState has only a 7-character string type and ReportHigh auditing; no set
            // handler is registered here.
            m_prop_179 = m_dev.CreateProperty ("ReadyCheckState", Resources.hidReadyCheckState, t179);
			m_prop_179.AuditLevel = AuditLevel.ReportHigh;
			
			ITypeString t255 = DDK.CreateString (257);
			// NotReadyCauses holds up to 257 characters and is audited at ReportImmediately.
			m_prop_RdyChk_Causes = m_dev.CreateProperty ("NotReadyCauses", Resources.hidNotReadyCauses, t255);
			m_prop_RdyChk_Causes.AuditLevel = AuditLevel.ReportImmediately;
			
			ITypeString t7  = DDK.CreateString (7);
			m_prop_143 = m_dev.CreateProperty ("RdyChk_Mask", Resources.hidRdyChk_Mask, t7);
			m_prop_143.AuditLevel = AuditLevel.ReportHigh;
			m_prop_143.OnSetProperty += new SetPropertyEventHandler(On_RdyChk_Mask);

			// Lamp temperature delta and drift both accept 0.1 to 25.0, with 1 as the third
			// argument, in degrees and mAU per hour respectively.
			ITypeDouble t2  = DDK.CreateDouble (0.1, 25.0,  1);
			t2.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.degree);
			m_prop_RdyChk_LampTempDelta = m_dev.CreateProperty ("RdyChk_LampTempDelta", Resources.hidRdyChk_LampTempDelta, t2);
			m_prop_RdyChk_LampTempDelta.AuditLevel = AuditLevel.ReportHigh;
			m_prop_RdyChk_LampTempDelta.OnSetProperty += new SetPropertyEventHandler(On_RdyChk_LampTempDelta);
			
			ITypeDouble t3  = DDK.CreateDouble (0.1, 25.0,  1);
			t3.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.mAU_per_h);
			m_prop_RdyChk_Drift = m_dev.CreateProperty ("RdyChk_Drift", Resources.hidRdyChk_Drift, t3);
			m_prop_RdyChk_Drift.AuditLevel = AuditLevel.ReportHigh;
			m_prop_RdyChk_Drift.OnSetProperty += new SetPropertyEventHandler(On_RdyChk_Drift);
			
			
			// The equilibration time starts at 1 hour, so 0 is outside the allowed range; the
			// maximum is 255 hours.
			ITypeInt t213 = DDK.CreateInt (1, 255);
			t213.Unit = uc.PhysUnitName(UnitConversion.PhysUnitEnum.hour);
			m_prop_RdyChk_EquilTime = m_dev.CreateProperty ("RdyChk_EquilTime", Resources.hidRdyChk_EquilTime, t213);
			m_prop_RdyChk_EquilTime.AuditLevel = AuditLevel.ReportHigh;
			m_prop_RdyChk_EquilTime.OnSetProperty += new SetPropertyEventHandler(On_RdyChk_EquilTime);

			
			ITypeString t142 = DDK.CreateString (129); // L2HW-5292 changed from 33 to 128 // L2HW-11464 changed from 128 to 129
            // DemoFileName allows up to 129 characters and is passed to On_DemoFileName when set.
            m_prop_demoFileName = m_dev.CreateProperty ("DemoFileName", Resources.demo_file_name, t142);
			m_prop_demoFileName.AuditLevel = AuditLevel.ReportHighImmediately;
			m_prop_demoFileName.OnSetProperty += new SetPropertyEventHandler(On_DemoFileName);
		}
		
		#endregion ----- Method : ExecWorkflow -----
	}
}
