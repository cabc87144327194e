/*
 * Holds one injector's method settings as public fields with defaults, grouped by technique:
 * liquid, headspace, SPME fiber and thermal desorption ("Itex"). It also formats those fields as
 * display strings through NumberGeneratorUtility. The syringe limits come from the
 * "Liquids_Syringe_Types" method data definition, keyed by a string built from SyringeVolume and
 * SyringeNeedleLength, so those two fields decide which entry every limit lookup reads. Several
 * volume strings take their number format from MaxSyringeVolume, so each read repeats that lookup
 * and a syringe change alters how they display. GetInjectionMode and GetInjectionSpeed derive
 * instrument values from InjectionSpeed and treat exactly zero as its own case.
 */
using System;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Contains data that is common between different injectors.
    /// </summary>
    public class TriPlusIIGenericData : ICloneable
    {
        #region Members

        /// <summary>
        /// Fields in this region have no initializer, so a new instance starts with zero for the
        /// numbers and enums and false for the flags, unlike the later regions whose fields carry
        /// explicit defaults.
        /// </summary>
        public eInjectionPort            InjectorPort;               // Injector  
        public eSamplingMode             SamplingMode;               // Injector
        public eInjectionDepthMode       InjectionDepthMode;         // Injector
        public double                    PreInjectionDwellTime;      // Injector
        public double                    PostInjectionDwellTime;     // Injector
        public bool                      FastInjection;              // Injector

        public bool                      BottomSense;                // Sample
        public eSampleType               SampleType;                 // Sample Liquid only
        public double                    ViscosityDelay;             // Sample Liquid only

        /// <summary>
        /// The headspace, SPME and Itex depth modes share the eSamplingDepthModeHS type but are
        /// separate fields, so each technique keeps its own choice.
        /// </summary>
        public eSamplingDepthModeHS      HSSamplingDepthMode;        // Headspace only
        public bool                      HSEnablePreFilling;         // Headpspace only
        public double                    HSFillingDelay;             // Headpspace only
        public bool                      HSPreInjectionSyringeFlush; // Headspace only
        public double                    HSPreInjectionDelay;        // Headpspace only
        public double                    HSPostInjectionDelay;       // Headpspace only
        
        public eSamplingDepthModeHS      SPMESamplingDepthMode;      // SPME Fiber only
        public eWashStationType          SMPEIntStandardStation;     // SPME Fiber Only
        public eSolventSeqNumber         SMPEIntStandardVial;        // SPME Fiber Only
        public eSPMEConditioningPort     SPMEConditioningPort;       // SPME Fiber Only
        /// <summary>
        /// This field has no initializer, so it starts at 0, while SPMEConditioningDesorbTime
        /// starts at 1.
        /// </summary>
        public double                    SPMEPreConditioningDesorbTime;

        public eSamplingDepthModeHS ItexSamplingDepthMode;    // Thermal Desorption Only
        public double ItexTrapPostCleaningTime;               // Thermal Desorption Only
        public bool ItexEnableWaterRemoval;                   // Thermal Desorption Only

        #endregion 

        #region Syringe

        /// <summary>
        /// Finds the entry named by SyringeTypeString under "Liquids_Syringe_Types" and reads its
        /// "Volume" child. If the list or the entry is missing, the result stays at 100. Otherwise
        /// GetData is called with 10.0 as its default argument, so the two fallback paths use
        /// different numbers.
        /// </summary>
        public double MaxSyringeVolume()
        {
            // This is the fallback when either definition lookup returns null.
            double returnValue = 100;
            ItemValue syringeList = DataDefinitionUtility.GetMethodDataDefinitionItem("Liquids_Syringe_Types");
            if (null != syringeList)
            {
                string tempSyringeType = SyringeTypeString();
                ItemValue syringeType = DataDefinitionUtility.GetItem(syringeList.Children, tempSyringeType);
                if (null != syringeType)
                {
                    returnValue = DataDefinitionUtility.GetData(syringeType.Children, "Volume", 10.0);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the same value as MaxSyringeVolume and repeats the full lookup each time.
        /// </summary>
        public double MaxSyringeVolumeLimit()
        {
            return MaxSyringeVolume();
        }

        /// <summary>
        /// Uses the same lookup path as MaxSyringeVolume but reads "NeedleLength", passing 57 to
        /// GetData as its default. When the list or the syringe entry is missing, it returns 45
        /// instead, which is not the field default of 57 for SyringeNeedleLength.
        /// </summary>
        public int SyringeMaxNeedleLength()
        {
            ItemValue syringeList = DataDefinitionUtility.GetMethodDataDefinitionItem("Liquids_Syringe_Types");
            if (null != syringeList)
            {
                string tempSyringeType = SyringeTypeString();
                ItemValue syringeType = DataDefinitionUtility.GetItem(syringeList.Children, tempSyringeType);
                if (null != syringeType)
                {
                    return DataDefinitionUtility.GetData(syringeType.Children, "NeedleLength", 57);
                }
            }
            return 45;           // mm
        }

        /// <summary>
        /// Uses the same lookup path and reads "MaxAspirateFlowRate". The value 250 is both the
        /// GetData default and the result when the list or entry is missing, so every fallback
        /// gives 250.
        /// </summary>
        public int MaxAspirateFlowRate()
        {
            ItemValue syringeList = DataDefinitionUtility.GetMethodDataDefinitionItem("Liquids_Syringe_Types");
            if (null != syringeList)
            {
                string tempSyringeType = SyringeTypeString();
                ItemValue syringeType = DataDefinitionUtility.GetItem(syringeList.Children, tempSyringeType);
                if (null != syringeType)
                {
                    return DataDefinitionUtility.GetData(syringeType.Children, "MaxAspirateFlowRate", 250);
                }
            }
            return 250;
        }

        /// <summary>
        /// Same pattern as MaxAspirateFlowRate, but reads "MaxDispenseFlowRate" with 900 as the
        /// value on every fallback path.
        /// </summary>
        public int MaxDispenseFlowRate()
        {
            ItemValue syringeList = DataDefinitionUtility.GetMethodDataDefinitionItem("Liquids_Syringe_Types");
            if (null != syringeList)
            {
                string tempSyringeType = SyringeTypeString();
                ItemValue syringeType = DataDefinitionUtility.GetItem(syringeList.Children, tempSyringeType);
                if (null != syringeType)
                {
                    return DataDefinitionUtility.GetData(syringeType.Children, "MaxDispenseFlowRate", 900);
                }
            }
            return 900;
        }

        /// <summary>
        /// Forwards to SyringeMaxNeedleLength, including its 45 fallback.
        /// </summary>
        public int SyringeMaxNeedleLengthLimit()
        {
            return SyringeMaxNeedleLength();
        }

        /// <summary>
        /// Builds the lookup key by joining the two doubles with an underscore, using
        /// double.ToString under the current culture. With the defaults 10 and 57 the key is
        /// "10_57". A volume of 0.5 gives "0.5_57" where the culture uses a dot, but "0,5_57" where
        /// it uses a comma.
        /// </summary>
        public string SyringeTypeString()
        {
            return SyringeVolume + "_" + SyringeNeedleLength;
        }

        /// <summary>
        /// Uses the fixed DoubleFormat, not the volume-scaled format used for Phase1Volume and the
        /// other volume strings.
        /// </summary>
        public string SyringeVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, SyringeVolume);
            }
        }

        /// <summary>
        /// The format is chosen by VolumeNumberFormat from the current MaxSyringeVolume, so each
        /// read runs the definition lookup again and follows the selected syringe.
        /// </summary>
        public string Phase1VolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(MaxSyringeVolume()), Phase1Volume);
            }
        }

        /// <summary>
        /// Scaled the same way as Phase1VolumeString.
        /// </summary>
        public string Phase3VolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(MaxSyringeVolume()), Phase3Volume);
            }
        }

        /// <summary>
        /// The headspace syringe volume always uses DoubleFormat, with no syringe-based scaling.
        /// </summary>
        public string HSSyringeVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, HSSyringeVolume);
            }
        }
       
        /// <summary>
        /// Needle lengths and depths use BigNumberFormat rather than DoubleFormat.
        /// </summary>
        public string SyringeNeedleLengthString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.BigNumberFormat, SyringeNeedleLength);
            }
        }

        public string HSSyringeNeedleLengthString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.BigNumberFormat, HSSyringeNeedleLength);
            }
        }

        #endregion


        #region Sample

        public double                  SampleVolume = 1;             // Sample  Injector only
        
            /// <summary>
            /// Scaled by MaxSyringeVolume, so it depends on SyringeVolume and SyringeNeedleLength
            /// even though it shows SampleVolume.
            /// </summary>
            public string SampleVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(MaxSyringeVolume()), SampleVolume);
            }
        }

        /// <summary>
        /// Headspace volumes use the fixed DoubleFormat and ignore the liquid syringe lookup.
        /// </summary>
        public string HSSampleVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, HSSampleVolume);
            }
        }

        /// <summary>
        /// The Itex volume strings scale from the ItexSyringeVolume field directly (default 1300),
        /// not from the definition lookup.
        /// </summary>
        public string ItexSampleVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(ItexSyringeVolume), ItexSampleVolume);
            }
        }

        public string ItexExtractionVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(ItexSyringeVolume), ItexExtractionVolume);
            }
        }

        /// <summary>
        /// Formatted with DoubleFormat, for example the default of 0.2.
        /// </summary>
        public string DelayAfterPlungerStrokesString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, DelayAfterPlungerStrokes);
            }
        }
        #endregion


        #region Injector
        /// <summary>
        /// SyringeVolume and SyringeNeedleLength together form the SyringeTypeString key. Changing
        /// either one redirects every syringe-limit lookup and every scaled volume string.
        /// </summary>
        public double                  SyringeVolume = 10;           // Sample
        public double                  SyringeNeedleLength = 57;     // Sample
        public double                  AirVolume = 1;                // Injector 
        public double                  FillingVolume = 2;            // Sample
        /// <summary>
        /// PlungerStrokes is an int and has no formatted string, unlike the delay that follows it.
        /// </summary>
        public int                     PlungerStrokes = 3;           // Sample   
        public double                  DelayAfterPlungerStrokes = 0.2; // Sample
      
        /// <summary>
        /// Shows InjectionDepth with BigNumberFormat.
        /// </summary>
        public string InjectionDepthString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.BigNumberFormat, InjectionDepth);
            }
        }

        public string Phase1InjectionDepthString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.BigNumberFormat, Phase1InjectionDepth);
            }
        }

        public string ViscosityDelayString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, ViscosityDelay);
            }
        }
        /// <summary>
        /// Scaled by MaxSyringeVolume, like the other liquid volumes.
        /// </summary>
        public string AirVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(MaxSyringeVolume()), AirVolume);
            }
        }

        public string FillingVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.VolumeNumberFormat(MaxSyringeVolume()), FillingVolume);
            }         
        }

        /// <summary>
        /// Shows InjectionSpeed as stored, zero included, while GetInjectionSpeed returns
        /// Phase3Flowrate in that case.
        /// </summary>
        public string InjectionSpeedString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, InjectionSpeed);
            }
        }

        public string Phase1FlowrateString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, Phase1Flowrate);
            }
        }

        public string Phase2FlowrateString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, Phase2Flowrate);
            }
        }

        public string Phase3FlowrateString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, Phase3Flowrate);
            }
        }

        public double                  InternalStandardVolume = 1;   // Injector
        public double                  InjectionDepth = 45;          // Injector
        /// <summary>
        /// A value of exactly 0 switches GetInjectionMode to 2 and makes GetInjectionSpeed return
        /// Phase3Flowrate.
        /// </summary>
        public double                  InjectionSpeed = 1;           // Injector
        /// <summary>
        /// InjectorSpeed is a separate field from InjectionSpeed, and neither GetInjectionMode nor
        /// GetInjectionSpeed reads it.
        /// </summary>
        public double                  InjectorSpeed = 100;          // Injector   
        public double                  Phase1InjectionDepth = 45;    // Injector  
        public double                  Phase1Volume = 1;             // Injector  
        public double                  Phase1Flowrate = 10;          // Injector  
        public double                  Phase2Flowrate = 10;          // Injector  
        /// <summary>
        /// Phase3Flowrate (default 10) is the speed GetInjectionSpeed returns when InjectionSpeed
        /// is 0.
        /// </summary>
        public double                  Phase3Flowrate = 10;          // Injector
        public double                  Phase3Volume = 1;             // Injector  
        public double                  HeightFromBottom = 0.2;       // Injector
        public double                  SamplingDepth = 30;           // Injector

        public string SamplingDepthString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, SamplingDepth);
            }
        }

        public string HeightfromBottomString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, HeightFromBottom);
            }
        }

        public string PostInjectionDwellTimeString 
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, this.PostInjectionDwellTime);
            }
        }

        public string PreInjectionDwellTimeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, this.PreInjectionDwellTime);
            }
        }

        public double                  SamplePullupSpeed = 1;   // Sample

        /// <summary>
        /// The format is picked from SamplePullupSpeed itself, so the displayed precision depends
        /// on the value being shown.
        /// </summary>
        public string SamplePullupSpeedString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.SamplePullupSpeedFormat(SamplePullupSpeed), SamplePullupSpeed);
            }
        }
        #endregion

        #region Headspace Injector

        /// <summary>
        /// Defaults for headspace injections; HSSampleVolume and HSFillingVolume both start at 0.8.
        /// </summary>
        public double                  HSSyringeVolume = 1;          // Headspace only
        public double                  HSSyringeNeedleLength = 65;   // Headspace only
        public bool                    HSSyringeTemperatureON = true; // Headspace only
        public double                  HSSyringeTemperature = 40;    // Headspace only
        public double                  HSSampleVolume = 0.8;         // Headspace only
        public double                  HSSamplingDepth = 25;         // Headspace only
        public double                  HSFillingVolume = 0.8;        // Headspace only
        public int                     HSFillingCounts = 1;          // Headspace only
        public double                  HSPostInjectionSyringeFlush = 30; // Headspace only
        public double                  HSFillingSpeed = 50;          // Headspace only
        public double                  HSInjectionSpeed = 50;        // Headspace only
        public double                  HSInjectionDepth = 20;        // Headspace only
        public double                  HSInjectorSpeed = 25;         // Headspace only

        /// <summary>
        /// Uses the fixed DoubleFormat, as the other headspace strings do.
        /// </summary>
        public string HSFillingVolumeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, HSFillingVolume);
            }
        }  
        #endregion

        #region SPME

        /// <summary>
        /// Defaults for SPME fiber injections; depths start at 30 or 40 and times at 1.
        /// </summary>
        public double                  SPMEInjectorDepth = 40;       // SPME Fiber Only
        public double                  SPMEInjectorSpeed = 40;       // SPME Fiber Only
        public double                  SPMEDesorbTime = 1;           // SPME Fiber Only
        public double                  SPMESamplingDepth = 30;       // SPME Fiber Only
        public double                  SMPEIntStandardAdjTime = 1;   // SPME Fiber Only
        public double                  SPMEIntStandardPenetrationDepth = 30; // SPME Fiber Only
        public double                  SPMEConditioningDesorbTime = 1;       // SPME Fiber Only
        public double                  SPMEConditioningTemperature = 40;     // SPME Fiber Only

        public string SPMEDesorbTimeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, SPMEDesorbTime);
            }
        }

        public string SMPEIntStandardAdjTimeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, SMPEIntStandardAdjTime);
            }
        }

        public string SPMEIntStandardPenetrationDepthString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, SPMEIntStandardPenetrationDepth);
            }
        }

        public string SPMEConditioningDesorbTimeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, SPMEConditioningDesorbTime);
            }
        }
        /// <summary>
        /// Shows the Members-region field, which starts at 0 and not at 1 like
        /// SPMEConditioningDesorbTime.
        /// </summary>
        public string SPMEPreConditioningDesorbTimeString
        {
            get
            {
                return string.Format(NumberGeneratorUtility.DoubleFormat, SPMEPreConditioningDesorbTime);
            }
        }
       #endregion

        #region Thermal Desorption

        /// <summary>
        /// ItexSyringeVolume also sets the number format of ItexSampleVolumeString and
        /// ItexExtractionVolumeString.
        /// </summary>
        public double ItexSyringeVolume = 1300;                  // Thermal Desorption Only
        public double ItexSyringeNeedleLength = 65;              // Thermal Desorption Only
        public double ItexSampleVolume = 500;                    // Thermal Desorption Only
        public double ItexSamplingDepth = 12;                    // Thermal Desorption Only
        public double ItexSyringeTemperature = 50;               // Thermal Desorption Only
        public double ItexTrapPreCleaningTemp = 250;             // Thermal Desorption Only
        public double ItexTrapPreCleaningTime = 120;             // Thermal Desorption Only
        public double ItexTrapExtractionTemp = 45;               // Thermal Desorption Only
        public double ItexTrapPurgeTime = 5;                     // Thermal Desorption Only
        public double ItexTrapPostCleaningTemp = 250;            // Thermal Desorption Only
        public double ItexExtractionVolume = 1000;               // Thermal Desorption Only
        public double ItexExtractionAspirateFlow = 100;    
        public double ItexExtractionDispenseFlow = 100;    
        public double ItexExtractionPullupDelay = 1;       
        public int ItexExtractionNumberOfStrokes = 30;           // Thermal Desorption Only
        public double ItexPrefillRatio = 40;                     // Thermal Desorption Only
        public double ItexWaterRemovalTrapTemp = 45;             // Thermal Desorption Only
        public double ItexWaterRemovalPurgeTime = 60;            // Thermal Desorption Only
        public double ItexInjectionSpeed = 100;                  // Thermal Desorption Only
        public double ItexInjectionDepth = 30;                   // Thermal Desorption Only
        public double ItexInjectionTemperature = 200;            // Thermal Desorption Only
        public double ItexInjectorSpeed = 50;                    // Thermal Desorption Only
        public double ItexTrapConditioningTemp = 250;            // Thermal Desorption Only
        public double ItexTrapConditioningTime = 60;             // Thermal Desorption Only
        public double ItexSyringeTemperatureOffline = 100;       // Thermal Desorption Only

        #endregion

        #region Utility

        /// <summary>
        /// Returns 2 whenever InjectionSpeed is exactly 0. Otherwise it returns 0 when
        /// FastInjection is false and 1 when it is true. For example, InjectionSpeed 1 with
        /// FastInjection true gives 1, and InjectionSpeed 0 with FastInjection true gives 2.
        /// </summary>
        public int GetInjectionMode()
        {
            // The zero check comes first, so it overrides FastInjection. The comparison is exact,
            // so only a stored value of 0 selects this branch.
            if (InjectionSpeed == 0)
            {
                return 2;
            }

            if (FastInjection == false)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Matches GetInjectionMode: in mode 2 (InjectionSpeed 0) the speed is Phase3Flowrate,
        /// default 10. Otherwise it is InjectionSpeed itself, default 1.
        /// </summary>
        public double GetInjectionSpeed()
        {
            if (InjectionSpeed == 0)
            {
                return Phase3Flowrate;
            }
            else
            {
                return InjectionSpeed;
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a deepcopy of the Object.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The copy is made entirely by GenericUtilities.Clone.
            return GenericUtilities.Clone(this);
        }

        #endregion
    }
}
