namespace Brimerel.TriPlusII.DataObjects
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.IO;
	using Brimerel.TriPlusII.Utilities;

    /// <summary>Method data object.</summary>
	public partial class TriPlusIIMethodData : ICloneable
    {
		#region PUBLIC STATIC DATA

        /// <summary>Maximum injection speed.</summary>
        public static Int32 MaxInjectionSpeed;
        /// <summary>Minimum injection speed.</summary>
        public static Int32 MinInjectionSpeed;
        /// <summary>Minimum injection speed for large volume syringe.</summary>
        public static Int32 MinInjectionSpeedLV;
        /// <summary>Minimum injection speed (programmed) .</summary>
        public static double MinInjectionSpeedProgrammed;
        /// <summary>Maximum injection speed (programmed) .</summary>
        public static double MaxInjectionSpeedProgrammed;
        /// <summary>Maximum injection depth.</summary>
        public static Int32 MaxInjectionDepth;
        /// <summary>Minimum injection depth.</summary>
        public static Int32 MinInjectionDepth;

        #endregion PUBLIC STATIC DATA
        static TriPlusIIMethodData()
        {
            MaxInjectionSpeed = 250;
            MinInjectionSpeed = 2;
            MinInjectionSpeedLV = 10;
            MinInjectionSpeedProgrammed = 0.1;
            MaxInjectionSpeedProgrammed = 100;
            MaxInjectionDepth = 80;
            MinInjectionDepth = 10;
        }
		#region GENERAL DATA

        /// <summary>General data - Working mode.</summary>
        public eWorkingMode WorkingMode = eWorkingMode.Unknown;
        /// <summary>General data - Injection mode.</summary>
        public string InjectionMode = "InjectionMode_Basic";

        /// <summary>General data - Inject type (Simple or Double).</summary>
        public eInjectionType InjectorType;
        /// <summary>General data - Rapid type (No rapid, QuickRapid or AGC).</summary>
        public eRapidMode RapidMode;
        /// <summary>General data - Double injection - Use same inject parameters flag.</summary>
        public Boolean UseSameParameters2ndInj = true;
        /// <summary>General data - Sample position.</summary>
        public Int32 SampleDelta = 25;
		#endregion GENERAL DATA
		#region GENERAL DATA - CONNECTED TO		

        /// <summary>General data - application connected to flag.</summary>
        public Boolean IsConnected;
        /// <summary>General data - Number of solvents.</summary>
        public eSolventNumber NumberOfSolvents;
        /// <summary>General data - Internal Standard On Bottom Sense Wash Station flag.</summary>
        public Boolean IntStdBottomSense;
        /// <summary>General data - Solvent Vial position.</summary>
        public eWashStationType SolventStation;
		#endregion GENERAL DATA - CONNECTED TO		
		#region GENERAL DATA - CONFIRMATION

        /// <summary>General data - Confirmation mode.</summary>
        public eConfirmationMode ConfirmationMode = eConfirmationMode.Double_Pro;
        /// <summary>General data - Time between injections.</summary>
        public double TimeBetweenInjections = 60 ;
		#endregion GENERAL DATA - CONFIRMATION

		#region SAMPLEINFO DATA

        /// <summary>Injector specific data for the first injector.</summary>
        public TriPlusIIGenericData FirstInjectorData = new TriPlusIIGenericData();

        /// <summary>Injector specific data for the second injector.</summary>
        public TriPlusIIGenericData SecondInjectorData = new TriPlusIIGenericData();
		#endregion SAMPLEINFO DATA
        #region Install Objects Information
        /// <summary>Installed objects provided by TriPlus II configuration mechanism.</summary>
        public TriPlusIIInstObjectData MethodObjects = new TriPlusIIInstObjectData();
        private TriPlusIIInstrumentData m_InstrumentObjects = new TriPlusIIInstrumentData();

        /// <summary>Instrument objects information.</summary>
        public TriPlusIIInstrumentData InstrumentObjects
        {
            get { return m_InstrumentObjects; }
            set { m_InstrumentObjects = value; }
        }
        #endregion Install Objects Information

		#region WASHINFO DATA

        /// <summary>Pre wash - Data.</summary>
        public TriPlusIIWashData PreWashData = new TriPlusIIWashData();
        /// <summary>Post wash - Data.</summary>
        public TriPlusIIWashData PostWashData = new TriPlusIIWashData();

        /// <summary>Wash dispenser data - Volume of solvent per rinse.</summary>
        public Double SampleRinsesVolume = 1;
        /// <summary>Wash dispenser data - Number of rinses.</summary>
        public Int32 SampleRinses = 1;

        /// <summary>Wash dispenser data - Solvent dispensed depth.</summary>
        public Double WashSolventDepth = 40;
        /// <summary>Wash dispenser data - Waste dispensed depth.</summary>
        public Double WasteDepth = 10;

        /// <summary>Wash dispenser data - Needle speed in solvent.</summary>
        public Double NeedleSpeedInVial = 20;
        /// <summary>Wash dispenser data - Solvent filling speed.</summary>
        public Double SolventFillingSpeed = 2;
        /// <summary>Wash dispenser data - Bubble eliminate pullup.</summary>
        public Double BubbleEliminatePullup = 5;
        /// <summary>Wash dispenser data - Delay between strokes.</summary>
        public Double DelayBetweenStrokes = 2;
		#endregion WASHINFO DATA

		#region VOLUMES DATA
        /// <summary>Volumes data - Synchronization mode.</summary>
        public eGCSyncMode SynchroType = eGCSyncMode.Standard;

		/// <summary>Volumes data - Solvent volume.</summary>
		public Double SolventVolume = 1;		
		/// <summary>Volumes data - Air gap volume.</summary>
		public Double AirGapVolume = 1;
		/// <summary>Volumes data - Int std volume.</summary>
		public Double InternalStandardVolume = 1;		
		/// <summary>Volumes data - Int std air gap volume.</summary>
		public Double IntStdAirGapVolume = 1;		
		/// <summary>Volumes data - Tray type.</summary>
		public eTrayType TrayType = eTrayType.Standard;
		
		/// <summary>Volumes data - Int standard solvent vial position.</summary>
		public eSolventSeqNumber IntStdSolventPosition = eSolventSeqNumber.D;		
		/// <summary>Volumes data - Tray position.</summary>
		public Int32 TrayPosition = 1;		
		/// <summary>Volumes data - Int std height from bottom.</summary>
		public Double IntStdHeightFromBottom = 0.2;		
		/// <summary>Volumes data - Int std depth.</summary>
		public Double IntStdDepth = 30;
		/// <summary>Volumes data - Solvent vial position.</summary>
		public eSolventSeqNumber SolventPosition = eSolventSeqNumber.A;
		/// <summary>Volumes data - Solvent flush depth.</summary>
        public Double SolventFlushDepth = 28;

		#endregion VOLUMES DATA
		#region TRAYINFO DATA
		
		/// <summary>Primary cooled tray - data.</summary>
		public TriPlusIICooledTrayData PrimaryCooledTray = new TriPlusIICooledTrayData();
		/// <summary>Secondary cooled tray - data.</summary>
		public TriPlusIICooledTrayData SecondaryCooledTray = new TriPlusIICooledTrayData();

		#endregion TRAYINFO DATA

        #region HSINFO DATA

        /// <summary>HS data - Incubation mode.</summary>
        public eIncubationMode IncubationMode;

        /// <summary>HS data - Enrichment counts.</summary>
        public Int32 EnrichmentCounts;

        /// <summary>HS data - Synchronization mode.</summary>
        public eHSGCSyncMode HSSynchroType;

        /// <summary>HS data - Number times to create a vial pressure in MHE vials.</summary>
        public Int32 EnrichmentInjectionRepetitions = 3;

        /// <summary>HS data - Oven enrichment time between vial pressure.</summary>
        public Double TimeBetweenEnrichInj = 600;

        /// <summary>HS data - Analysis time.</summary>
        public Double AnalysisTime = 2;

        /// <summary>HS data - Enrich delay.</summary>
        public Double EnrichmentDelay = 1;

        /// <summary>HS data - Agitator temperature.</summary>
        public Double AgitatorTemperature = 40;

        /// <summary>HS data - Incubation time.</summary>
        public Double IncubationTime = 2;

        /// <summary>HS data - Progressive Incubation time.</summary>
        public Double ProgressiveIncubationTime = 1;

        /// <summary>HS data - MHE venting time.</summary>
        public Double MHEVentingTime = 3;

        /// <summary>HS data - Agitator On time.</summary>
        public Double AgitatorOn = 10;

        /// <summary>HS data - Agitator Off time.</summary>
        public Double AgitatorOff = 2;

        /// <summary>HS data - Wait for readiness flag.</summary>
        public Boolean SyringeWaitForReadinessFlag = true;

        /// <summary>HS data - Agitator wait for readiness flag.</summary>
        public Boolean AgitatorWaitForReadinessFlag = true;

        /// <summary>HS data - Heat agitator during syringe pre-heating flag.</summary>
        public Boolean HeatAgitatorFlag = true;

        /// <summary>HS data - Stand by syringe flush.</summary>
        public eOnOff StBySyringeFlush = eOnOff.Off;

        /// <summary>HS data - Anticipated end of incubation time.</summary>
		public Double AnticipatedEndIncubationTime = 3;
        #endregion HSINFO DATA
		
		#region ITEXINFO DATA
		
        /// <summary>ITEX data - Mode.</summary>
        public eITEXMode ITEXMode;

        /// <summary>ITEX data - Synchronization mode.</summary>
        public eITEXGCSyncMode ITEXSynchroType = eITEXGCSyncMode.Standard;
        
		/// <summary>ITEX data - Analysis time.</summary>
		public Double ITEXAnalysisTime = 20;
		
		/// <summary>ITEX data - Incubation time.</summary>
		public Double ITEXIncubationTime = 5;		
		/// <summary>ITEX data - Agitator On time.</summary>
		public Double ITEXAgitatorOn = 5;		
		/// <summary>ITEX data - Agitator Off time.</summary>
        public Double ITEXAgitatorOff = 1;
       
        #endregion ITEXINFO DATA

        #region SPMEINFO DATA

        /// <summary>SPME data - Agitator temperature working state flag.</summary>
        public Boolean AgitatorStandbyTempFlag = true;

        /// <summary>SPME data - Agitator temperature.</summary>
        public Double AgitatorStandbyTemp = 40;

        /// <summary>SPME data - Syringe temperature working state flag.</summary>
        public Boolean SyringeStandbyTempFlag = true;

        /// <summary>SPME data - Syringe temperature.</summary>
        public Double SyringeStandbyTemp = 50;

        /// <summary>SPME data - Trap temperature working state flag.</summary>
        public Boolean TrapStandbyTempFlag = true;

        /// <summary>SPME data - Trap temperature.</summary>
        public Double TrapStandbyTemp = 45;

        /// <summary>SPME data - Incubation mode.</summary>
        public eSPMEIncubationMode SPMEIncubationMode;

        /// <summary>SPME data - Extract time.</summary>
        public Double SPMEExtractTime = 1;

        /// <summary>SPME data - Extraction temperature.</summary>
        public Double ExtractionTemperature = 40;

        /// <summary>SPME data - Synchronization mode.</summary>
        public eSPMEGCSyncMode SPMESynchroMode;

        /// <summary>SPME data - Agitator speed.</summary>
        public Double AgitatorSpeed = 500;

        /// <summary>SPME data - Stirrer speed.</summary>
        public Double StirrerSpeed = 1000;

        #endregion SPMEINFO DATA

   		#region Generic Information

		/// <summary>Script name.</summary>
		public string MethodScriptName = "Custom method";
		/// <summary>Method Description.</summary>
		public string MethodDescription = "";
		
		/// <summary>Method script.</summary>
		public string MethodScript = "";
		/// <summary>Method parameter names.</summary>
		public string[] MethodParameterNames = new string[0];

        private TriPlusIIParameterDefinition[] m_MethodParameterValues = new TriPlusIIParameterDefinition[0];

        /// <summary>Method parameter values.</summary>
        public TriPlusIIParameterDefinition[] MethodParameterValues
        {
            get { return m_MethodParameterValues; }
            set { m_MethodParameterValues = value; }
        }

        /// <summary>Additional data necessary for the Method Editor.</summary>
        public byte[] MethodEditorData = new byte[0];

        /// <summary>Tells if new method is opened (createed or imported).</summary>
        /// <remarks>In that case, we will use MetatData of the script (if any). If it is an update save or open, we will use info saved into method data (name of TriPlus and Method Editor software versions used to save the method).</remarks>
        public bool isNewMethodEditorData = true;


        /// <summary>Original file name - used to retrieve method parameter definitions.</summary>
        public String OriginalFileName = "";

		#endregion Generic Information

		#region PVM information

		/// <summary>Audit trail data - PVM version.</summary>
		public AuditTrailData AuditTrailData = new AuditTrailData();

		#endregion PVM information

		#region CONFIGURATION
		
		/// <summary>Global configuration data.</summary>
		public TriPlusIIConfigurationData Configuration = new TriPlusIIConfigurationData();		
		#endregion CONFIGURATION
		#region ENVIRONMENT

		/// <summary>Application environment.</summary>
		public AppEnvironment AppEnvironment = new AppEnvironment();

        #endregion ENVIRONMENT

        #region METHOD TEMPLATES

        /// <summary>Constructor.</summary>
        public TriPlusIIMethodData()
		{
            // These are the defaults for a new method. They are lost when LoadTemplate replaces
            // the object with a loaded file.
            FirstInjectorData.InjectorPort = eInjectionPort.Injector_A;
            SecondInjectorData.InjectorPort = eInjectionPort.Injector_B;
            PreWashData.InjectionSolventA = eSolventSeqNumber.A;
            PostWashData.InjectionSolventA = eSolventSeqNumber.B;
            PreWashData.SPMEInjectionSolventA = eSolventSeqNumberSPME.A;
            PostWashData.SPMEInjectionSolventA = eSolventSeqNumberSPME.B;
            // This overrides the field initializer A, so a new method starts with solvent D.
            SolventPosition = eSolventSeqNumber.D;
            IntStdSolventPosition = eSolventSeqNumber.D;
		}

        /// <summary>This function sets method default value.</summary>
        /// <param name="value">Method data.</param>
        public static void SetDefaultValue(TriPlusIIMethodData value)
		{
			// Any exception from the default setters is swallowed, so a method can be left with
			// only part of its defaults applied and the caller gets no signal.
			try
			{
				if ( value.WorkingMode == eWorkingMode.GC_Liquids )
				{
					// This copies the first injector's syringe volume and needle length into the
					// second injector before the per-injector defaults run, so both injectors see
					// the same syringe.
					SetLiquidDefaultValue(value);
					SetLiquidDefaultValue(value, value.FirstInjectorData );
					if ( value.InjectorType == eInjectionType.Double ) 
					{ 
                        // Copying the first injector replaces every second-injector value, so its
                        // port is saved beforehand and restored afterwards; without that, both
                        // injectors would target the first injector's port.
                        if (value.UseSameParameters2ndInj)
						{
                            // Keep these values from 2nd injector port (old behaviour)
                            eInjectionPort eInjPort = value.SecondInjectorData.InjectorPort;

                            // Clone method info without keep volume syringe and needle length values not visible in methode editor.
                            value.SecondInjectorData = value.FirstInjectorData.Clone() as TriPlusIIGenericData;
                            // Restores the port kept before the clone, since Clone copied the
                            // first injector's port.
                            value.SecondInjectorData.InjectorPort = eInjPort;
                        }
                        else
                            SetLiquidDefaultValue(value, value.SecondInjectorData); 
 					}
				}
				else if ( value.WorkingMode == eWorkingMode.GC_HeadSpace )
				{
					SetHSDefaultValue(value);
					SetHSDefaultValue(value, value.FirstInjectorData);
				}
                else if (value.WorkingMode == eWorkingMode.SPME || value.WorkingMode == eWorkingMode.SPMEArrow)
				{
					SetSPMEDefaultValue(value, value.FirstInjectorData);
				}
				else if ( value.WorkingMode == eWorkingMode.ITEX )
				{
					SetITEXDefaultValue(value, value.FirstInjectorData);
				}
			}
			catch{}
		}
        
		#region PRIVATE FUNCTIONS
        
        private static void SetHSDefaultValue(TriPlusIIMethodData value, TriPlusIIGenericData genericDataInfo)
        {
            // The fixed sampling depth of 25 is applied only in Standard depth mode; other modes
            // keep the stored depth.
            if (genericDataInfo.HSSamplingDepthMode == eSamplingDepthModeHS.Standard)
            {
                genericDataInfo.HSSamplingDepth = 25;
            }
        }

        private static void SetSPMEDefaultValue(TriPlusIIMethodData value, TriPlusIIGenericData genericDataInfo)
        {
            // With no internal standard vial, the adjustment time is cleared so it cannot carry
            // over from an earlier setting.
            if (genericDataInfo.SMPEIntStandardVial == eSolventSeqNumber.None)
                genericDataInfo.SMPEIntStandardAdjTime = 0;
        }

		private static void SetITEXDefaultValue(TriPlusIIMethodData value, TriPlusIIGenericData genericDataInfo)
		{
			// A fixed depth of 12 is applied only in Standard mode.
			if ( genericDataInfo.ItexSamplingDepthMode == eSamplingDepthModeHS.Standard )
			{
				genericDataInfo.ItexSamplingDepth=12;
			}
		}

        private static void SetHSDefaultValue(TriPlusIIMethodData value)
        {
        }
        
		private static void SetLiquidDefaultValue(TriPlusIIMethodData dataInfo)
        {
            // The second injector always takes the first injector's syringe, even when it will
            // later get its own defaults.
            dataInfo.SecondInjectorData.SyringeVolume = dataInfo.FirstInjectorData.SyringeVolume;
            dataInfo.SecondInjectorData.SyringeNeedleLength = dataInfo.FirstInjectorData.SyringeNeedleLength;

			// With one solvent, only wash solvent A stays in use; B, C and D are cleared for both
			// pre and post wash.
			if ( dataInfo.NumberOfSolvents == eSolventNumber.Single ) 
			{
				dataInfo.PreWashData.InjectionSolventB = eSolventSeqNumber.None;
				dataInfo.PreWashData.InjectionSolventC = eSolventSeqNumber.None;
				dataInfo.PreWashData.InjectionSolventD = eSolventSeqNumber.None;
				dataInfo.PostWashData.InjectionSolventB = eSolventSeqNumber.None;
				dataInfo.PostWashData.InjectionSolventC = eSolventSeqNumber.None;
				dataInfo.PostWashData.InjectionSolventD = eSolventSeqNumber.None;
			}
		}
        #endregion
        
		/// <summary>This function sets liquid method default value to a specific genericDataInfo.</summary>
        /// <param name="dataInfo">Method data.</param>
        /// <param name="genericDataInfo">Generic method data.</param>
        public static void SetLiquidDefaultValue(TriPlusIIMethodData dataInfo, TriPlusIIGenericData genericDataInfo)
        {
            if (genericDataInfo.SamplingMode == eSamplingMode.Auto)
            {
                // The automatic air volume steps with syringe size: under 5 gives 0.1, up to 10 gives
                // 1, up to 50 gives 5, up to 250 gives 10, and anything larger gives 50.
                if (genericDataInfo.SyringeVolume < 5) genericDataInfo.AirVolume = 0.1;
                else if (genericDataInfo.SyringeVolume <= 10) genericDataInfo.AirVolume = 1;
                else if (genericDataInfo.SyringeVolume <= 50) genericDataInfo.AirVolume = 5;
                else if (genericDataInfo.SyringeVolume <= 250) genericDataInfo.AirVolume = 10;
                else genericDataInfo.AirVolume = 50;
            }
            // The minimum fill is sample plus air, plus extra for some injection modes. For
            // example, sample 1, air 1, internal standard 0.5 and air gap 1 in a double mode gives
            // 1 + 1 + 0.5 + 1*2 = 4.5.
            Double dblMinNeededVolume = genericDataInfo.SampleVolume + genericDataInfo.AirVolume;
            // Double modes carry two air gaps and the post or wash modes carry one. Any injection
            // mode not listed here adds nothing, and the names must match the InjectionMode
            // strings exactly.
            if (dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Double" || dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Double")
                dblMinNeededVolume += genericDataInfo.InternalStandardVolume + dataInfo.AirGapVolume * 2;
            else if (dataInfo.InjectionMode == "InjectionMode_Internal_Standard_Post" || dataInfo.InjectionMode == "InjectionMode_Enrichment_Needle_Solvent_Wash"
                  || dataInfo.InjectionMode == "InjectionMode_Needle_Solvent_Wash" || dataInfo.InjectionMode == "InjectionMode_Solvent_Flush_Post")
                dblMinNeededVolume += genericDataInfo.InternalStandardVolume + dataInfo.AirGapVolume;

            // The filling volume is only overwritten in automatic sampling; other sampling modes keep
            // their stored value.
            if (genericDataInfo.SamplingMode == eSamplingMode.Auto)
            {
                genericDataInfo.FillingVolume = dblMinNeededVolume;
            }

            // Its return value is discarded, and the needle length limit below becomes the default
            // injection depth.
            genericDataInfo.MaxSyringeVolumeLimit();
            Double dblMaxNeedleLength = genericDataInfo.SyringeMaxNeedleLengthLimit();
            Double dblSyringeVolume = genericDataInfo.SyringeVolume;
            // Depth modes other than Standard and Minimum leave speed, depth and dwell times
            // unchanged.
            if (genericDataInfo.InjectionDepthMode == eInjectionDepthMode.Standard)
            {
                genericDataInfo.FastInjection = false;

                //========================
                // Set injectable speed
                //========================
                if (dblSyringeVolume < 1.0) genericDataInfo.InjectionSpeed = 5;
                else if (dblSyringeVolume <= 5.0) genericDataInfo.InjectionSpeed = 10;
                else if (dblSyringeVolume <= 10.0) genericDataInfo.InjectionSpeed = 50;
                else genericDataInfo.InjectionSpeed = 100;

                // Set the correct values for OC
                eInjectorType injType = GetInjectorType(dataInfo, genericDataInfo.InjectorPort);
                // Only OC injectors change speed and injector speed; all injector types in Standard
                // mode inject at the full needle length.
                switch (injType)
                {
                    case eInjectorType.OC:
                        genericDataInfo.InjectionDepth = dblMaxNeedleLength;
                        genericDataInfo.InjectionSpeed = 1;
                        genericDataInfo.InjectorSpeed = 10;
                        break;
                    default:
                        genericDataInfo.InjectionDepth = dblMaxNeedleLength;
                        break;
                }
            }
            else if (genericDataInfo.InjectionDepthMode == eInjectionDepthMode.Minimum)
            {
                // Minimum depth also clears both dwell times, which Manual mode leaves as they
                // are.
                genericDataInfo.FastInjection = false;
                genericDataInfo.PreInjectionDwellTime = 0.0;
                genericDataInfo.PostInjectionDwellTime = 0.0;

                //========================
                // Set injectable speed
                //========================
                if (dblSyringeVolume < 1.0) genericDataInfo.InjectionSpeed = 5;
                else if (dblSyringeVolume <= 5.0) genericDataInfo.InjectionSpeed = 10;
                else if (dblSyringeVolume <= 10.0) genericDataInfo.InjectionSpeed = 50;
                else genericDataInfo.InjectionSpeed = 100;

                // Set the correct values for OC
                eInjectorType injType = GetInjectorType(dataInfo, genericDataInfo.InjectorPort);
                switch (injType)
                {
                    case eInjectorType.OC:
                        genericDataInfo.InjectionDepth = dblMaxNeedleLength;
                        genericDataInfo.InjectionSpeed = 1;
                        genericDataInfo.InjectorSpeed = 10;
                        break;
                    default:
                        // In Minimum mode, injectors other than OC use a fixed depth of 17, while
                        // OC still uses the full needle length.
                        genericDataInfo.InjectionDepth = 17;
                        break;
                }
            }

            //==========================
            // Mode Liquide/Visqueux
            //==========================
            if (genericDataInfo.SampleType == eSampleType.Non_Viscous)
            {
                if (dblSyringeVolume < 10.0)
                {
                    genericDataInfo.SamplePullupSpeed = 0.8;
                    genericDataInfo.DelayAfterPlungerStrokes = 1.0;
                    genericDataInfo.ViscosityDelay = 0.0;
                }
                else if (dblSyringeVolume < 100.0)
                {
                    genericDataInfo.SamplePullupSpeed = 1.0;
                    genericDataInfo.DelayAfterPlungerStrokes = 2.0;
                    genericDataInfo.ViscosityDelay = 0.0;
                }
                else if (dblSyringeVolume < 250.0)
                {
                    genericDataInfo.SamplePullupSpeed = 10.0;
                    genericDataInfo.DelayAfterPlungerStrokes = 2.0;
                    genericDataInfo.ViscosityDelay = 0.0;
                }
                else
                {
                    genericDataInfo.SamplePullupSpeed = 25.0;
                    genericDataInfo.DelayAfterPlungerStrokes = 10.0;
                    genericDataInfo.ViscosityDelay = 0.0;
                }
            }
            else if (genericDataInfo.SampleType == eSampleType.Viscous)
            {
                // Viscous samples pull up more slowly than liquid samples in the same band and add
                // a 1 viscosity delay.
                if (dblSyringeVolume < 10.0)
                {
                    genericDataInfo.SamplePullupSpeed = 0.2;
                    genericDataInfo.DelayAfterPlungerStrokes = 1.0;
                    genericDataInfo.ViscosityDelay = 1.0;
                }
                else if (dblSyringeVolume < 100.0)
                {
                    genericDataInfo.SamplePullupSpeed = 0.6;
                    genericDataInfo.DelayAfterPlungerStrokes = 2.0;
                    genericDataInfo.ViscosityDelay = 1.0;
                }
                else if (dblSyringeVolume < 250.0)
                {
                    genericDataInfo.SamplePullupSpeed = 4.0;
                    genericDataInfo.DelayAfterPlungerStrokes = 2.0;
                    genericDataInfo.ViscosityDelay = 1.0;
                }
                else
                {
                    genericDataInfo.SamplePullupSpeed = 12.0;
                    genericDataInfo.DelayAfterPlungerStrokes = 10.0;
                    genericDataInfo.ViscosityDelay = 1.0;
                }
            }
        }

        /// <summary>Return injector type depending on port.</summary>
        /// <param name="dataInfo">TriPlusII method info.</param>
        /// <param name="eInjectorPort">Injector port corresponding to the generic method info.</param>
        /// <returns>Injector type.</returns>
        public static eInjectorType GetInjectorType(TriPlusIIMethodData dataInfo, eInjectionPort eInjectorPort)
        {
            // Initialize LayerType eDefault
            eInjectorType LayerType = eInjectorType.SSL;


            // Ports other than A to D fall back to SSL. The port modules must be non-null for
            // ports A to D.
            if (eInjectorPort == eInjectionPort.Injector_A)
                LayerType = dataInfo.MethodObjects.InjectorPortA_Module.Type;
            else if (eInjectorPort == eInjectionPort.Injector_B)
                LayerType = dataInfo.MethodObjects.InjectorPortB_Module.Type;
            else if (eInjectorPort == eInjectionPort.Injector_C)
                LayerType = dataInfo.MethodObjects.InjectorPortC_Module.Type;
            else if (eInjectorPort == eInjectionPort.Injector_D)
                LayerType = dataInfo.MethodObjects.InjectorPortD_Module.Type;

            return LayerType;
        }

        #endregion METHOD TEMPLATES

        #region SAVE/LOAD/IMPORT
        /// <summary>Load template method.</summary>
        /// <param name="fileName">Template file name.</param>
        /// <param name="methodObjects">Instrument objects of the mehtod template</param>
        /// <param name="method">Retrieved method data.</param>
        /// <returns>TRUE if no error reported; otherwise false.</returns>
        public static Boolean LoadTemplate(String fileName, TriPlusIIInstObjectData methodObjects, ref TriPlusIIMethodData method)
        {
            // A missing file, a failed MethodUtility.Load or an exception while loading reports
            // false.
            bool fReturn = true;
            try
            {
                Boolean isLoaded = true;
                method = new TriPlusIIMethodData();

                // Generate data method
                if( !String.IsNullOrEmpty( fileName ) )
                {
                    // Template names are compared case-insensitively against localized resource
                    // strings, so a user file whose path equals one of those strings is treated as
                    // the built-in template and is never read from disk.
                    if( String.Compare( fileName, ResourceUtility.GetString( "General_Liquid" ), true ) == 0 )
                    {
                        method.WorkingMode = eWorkingMode.GC_Liquids;
                    }
                    else if( String.Compare( fileName, ResourceUtility.GetString( "General_Liquid_Int_Std_OnWashStation" ), true ) == 0 )
                    {
                        method.WorkingMode = eWorkingMode.GC_Liquids;
                        method.InjectionMode = "InjectionMode_Internal_Standard_Post";
                        method.TrayType = eTrayType.Standard;                        
                    }
                    else if( String.Compare( fileName, ResourceUtility.GetString( "General_Liquid_Int_Std_OnRack" ), true ) == 0 )
                    {
                        method.WorkingMode = eWorkingMode.GC_Liquids;
                        method.InjectionMode = "InjectionMode_Internal_Standard_Post";
                        method.TrayType = eTrayType.Tray;                        
                    }
                    else if( String.Compare( fileName, ResourceUtility.GetString( "General_Liquid_Solvent" ), true ) == 0 )
                    {
                        method.WorkingMode = eWorkingMode.GC_Liquids;
                        method.InjectionMode = "InjectionMode_Needle_Solvent_Wash";
                    }
                    else if( String.Compare( fileName, ResourceUtility.GetString( "General_HS" ), true ) == 0 )
                    {
                        method.WorkingMode = eWorkingMode.GC_HeadSpace;
                    }
                    else if( String.Compare( fileName, ResourceUtility.GetString( "General_HS_MHE" ), true ) == 0 )
                    {
                        method.WorkingMode = eWorkingMode.GC_HeadSpace;
                        method.IncubationMode = eIncubationMode.Multiple_Extraction;
                    }
                    else if( String.Compare( fileName, ResourceUtility.GetString( "General_SPME" ), true ) == 0 )
                    {
                        method.WorkingMode = eWorkingMode.SPME;
                    }
                    else if( String.Compare( fileName, ResourceUtility.GetString( "General_SPMEArrow" ), true ) == 0 )
                    {
                        method.WorkingMode = eWorkingMode.SPMEArrow;
                    }
                    else if( String.Compare( fileName, ResourceUtility.GetString( "General_ITEX" ), true ) == 0 )
                    {
                        method.WorkingMode = eWorkingMode.ITEX;
                    }
                    else if( !File.Exists( fileName ) )
                    {
                        isLoaded = false;
                    }
                    else
                    {
                        // This replaces the fresh object created above, so constructor defaults
                        // such as the injector ports and wash solvents come from the saved file,
                        // not from the constructor.
                        method = MethodUtility.Load<TriPlusIIMethodData>( fileName, ref isLoaded );
                    }
                }

			   // Update Object datas
                UpdateObjectData(methodObjects, ref method);

			   if ( !isLoaded ) fReturn = false;
            }
            catch (Exception ex)
            {
                // An exception is logged and reported as failure; the method may be the
                // blank one or one that was only partly updated.
                fReturn = false;
                LogUtility.LogError(ex);
            }
            return fReturn;
        }

        /// <summary>Update for TriPlus II objects.</summary>
        /// <param name="methodObjects">TriPlus II objects.</param>
        /// <param name="method">Method data.</param>
        public static void UpdateObjectData(TriPlusIIInstObjectData methodObjects, ref TriPlusIIMethodData method)
        {
             try
                {
                    // A null argument keeps the method's current objects, so the checks below read
                    // either the supplied configuration or the one saved with the method.
                    if (methodObjects != null)
                        method.MethodObjects = methodObjects;
                       

                    if (method.WorkingMode == eWorkingMode.GC_Liquids)
                    {
                        // Wash station
                        if (method.MethodObjects.PreWashStation_Module.Type == eModuleWashStationType.Standard)
                            method.PreWashData.WashStation = eWashStationType.Standard;
                        else if (method.MethodObjects.PreWashStation_Module.Type == eModuleWashStationType.Large_Volume)
                            method.PreWashData.WashStation = eWashStationType.Large_Volume;
                        else if (method.MethodObjects.PreWashStation_Module.Type == eModuleWashStationType.Fast_Wash)
                            method.PreWashData.WashStation = eWashStationType.Fast_Wash;

                        // Syringe information
                        if( method.MethodObjects.Syringe_Module.Type != eSyringeType.Unknown )
                        {
                            // Data.
                            method.FirstInjectorData.SyringeVolume = method.MethodObjects.Syringe_Module.Volume;
                            method.FirstInjectorData.SyringeNeedleLength = method.MethodObjects.Syringe_Module.Length;
                        }
                    }
                    else if (method.WorkingMode == eWorkingMode.GC_HeadSpace)
                    {
                        if( method.MethodObjects.Syringe_Module.Type != eSyringeType.Unknown )
                        { 
                            // Data.
                            method.FirstInjectorData.HSSyringeVolume = method.MethodObjects.Syringe_Module.Volume / 1000.0;
                        }
                    }

                    if (method.WorkingMode == eWorkingMode.GC_Liquids && method.InjectionMode == "InjectionMode_Internal_Standard_Post")
                    {
                        // Any rack other than the localized "None" string takes priority over the
                        // station type.
                        if (method.MethodObjects.Rack_Module.ID != ResourceUtility.GetString("General_None")) method.TrayType = eTrayType.Tray;
                        else if (method.MethodObjects.IntStandardStation_Module.Type == eModuleWashStationType.Standard) method.TrayType = eTrayType.Standard;
                        else if (method.MethodObjects.IntStandardStation_Module.Type == eModuleWashStationType.Large_Volume) method.TrayType = eTrayType.Large_Volume;
                    }
                    else if (method.WorkingMode == eWorkingMode.GC_Liquids && method.InjectionMode == "InjectionMode_Needle_Solvent_Wash")
                    {
                        if (method.MethodObjects.SolventStation_Module.Type == eModuleWashStationType.Standard)
                            method.SolventStation = eWashStationType.Standard;
                        else if (method.MethodObjects.SolventStation_Module.Type == eModuleWashStationType.Large_Volume)
                            method.SolventStation = eWashStationType.Large_Volume;
                        else if (method.MethodObjects.SolventStation_Module.Type == eModuleWashStationType.Fast_Wash)
                            method.SolventStation = eWashStationType.Fast_Wash;
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
        }

        /// <summary>Get all available template items.</summary>
        /// <param name="workingMode">Working mode: Liquid, HS, SPME or ITEX.</param>
        /// <param name="items">Available template items.</param>
        /// <param name="numStdItems">Number of items.</param>
        public static void GetTemplateItems(eWorkingMode workingMode, ref List<string> items, ref Int32 numStdItems)
        {
            // numStdItems is increased, not reset, so callers can build up a count across calls.
            // Modes not listed add nothing.
            if ( workingMode == eWorkingMode.GC_Liquids )
			{
				items.Add( ResourceUtility.GetString( "General_Liquid" ) );
				items.Add( ResourceUtility.GetString( "General_Liquid_Solvent" ) );
				items.Add( ResourceUtility.GetString( "General_Liquid_Int_Std_OnWashStation" ) );
				items.Add( ResourceUtility.GetString( "General_Liquid_Int_Std_OnRack" ) );
				numStdItems += 4;
			}
			else if ( workingMode == eWorkingMode.GC_HeadSpace )
			{
				items.Add( ResourceUtility.GetString( "General_HS" ) );
				items.Add( ResourceUtility.GetString( "General_HS_MHE" ) );
				numStdItems += 2;
			}
			else if ( workingMode == eWorkingMode.SPME )
			{
				items.Add( ResourceUtility.GetString( "General_SPME" ) );
				numStdItems += 1;
			}	
            else if (workingMode == eWorkingMode.SPMEArrow)
            {
                items.Add(ResourceUtility.GetString("General_SPMEArrow"));
                numStdItems += 1;
            }	
			else if ( workingMode == eWorkingMode.ITEX )
			{
				items.Add( ResourceUtility.GetString( "General_ITEX" ) );
				numStdItems += 1;
			}
        }

        #endregion SAVE/LOAD

        #region GLP Utilities Functions

        /// <summary>Method data comparison function.</summary>
        /// <param name="value">Object to compare.</param>
        /// <returns>0 if no differences; otherwise 1.</returns>
        public int Compare(TriPlusIIMethodData value)
        {
            // Compare returns 1 as soon as it finds a difference, so it only reports that the
            // methods differ, not which values differ or their order.
            String str1;
            String str2;

            str1 = GetScripName();
            str2 = value.GetScripName();
            // Script names are compared case-insensitively, so names that differ only in case
            // count as equal.
            if (String.Compare(str1, str2, true) != 0) return 1;

            IDictionary<String, DataValue> obj1params = GetMethodParameters();
            IDictionary<String, DataValue> obj2params = value.GetMethodParameters();
            // With equal counts, checking membership one way is enough for dictionaries; the
            // second loop repeats that check.
            if (obj1params.Keys.Count != obj2params.Keys.Count) return 1;

            foreach (String s in obj1params.Keys)
            {
                if (!obj2params.Keys.Contains(s)) return 1;
            }
            foreach (String s in obj2params.Keys)
            {
                if (!obj1params.Keys.Contains(s)) return 1;
            }

            DataValue dv1 = null;
            DataValue dv2 = null;
            foreach (String name in obj1params.Keys)
            {
                dv1 = obj1params[name];
                dv2 = obj2params[name];

                // Values are compared by their ToString text, ignoring case, so values of
                // different types with the same text count as equal.
                if (dv1.Value != null || dv2.Value != null)
                {
                    if (dv1.Value == null && dv2.Value != null) return 1;
                    if (dv1.Value != null && dv2.Value == null) return 1;
                    if (String.Compare(dv1.Value.ToString(), dv2.Value.ToString(), true) != 0) return 1;
                }
            }

            return 0;
        }
        
        /// <summary>Get AuditLines.</summary>
        /// <param name="originalMethod">Original method data to check modifications.</param>
        /// <param name="parameterDefinitions">Parameter definitions.</param>
        /// <returns>Return list of AuditDataInfo.</returns>
        private List<AuditDataInfo> GetAuditLines(TriPlusIIMethodData originalMethod, IDictionary<String, TriPlusIIParameterDefinition> parameterDefinitions)
        {
            List<AuditDataInfo> m_oAuditLines = new List<AuditDataInfo>();

            // Working modes not listed here give an empty list.
            if (WorkingMode == eWorkingMode.GC_Liquids) m_oAuditLines = GetAuditLinesForLiquids(originalMethod);
            else if (WorkingMode == eWorkingMode.GC_HeadSpace) m_oAuditLines = GetAuditLinesForHeadspace(originalMethod);
            else if (WorkingMode == eWorkingMode.SPME) m_oAuditLines = GetAuditLinesForSPME(originalMethod);
            else if (WorkingMode == eWorkingMode.SPMEArrow) m_oAuditLines = GetAuditLinesForSPMEArrow(originalMethod);
            else if (WorkingMode == eWorkingMode.ITEX) m_oAuditLines = GetAuditLinesForITEX(originalMethod);
            else if (WorkingMode == eWorkingMode.CustomMethod) m_oAuditLines = GetAuditLinesForCustomMethod(originalMethod, parameterDefinitions);


            return m_oAuditLines;
        }

        #endregion GLP Utilities Functions
    }
}
