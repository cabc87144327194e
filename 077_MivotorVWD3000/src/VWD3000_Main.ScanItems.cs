/*
 * Builds the scan part of the device's symbol set: the ScanBaseline, ClearBaseline, Scan and
 * StopScan commands, the wavelength, step and speed settings of a scan, and forty-eight numeric
 * Counts properties. Each item is created on Device with a script name, a help text from the
 * resources and, for properties, a type built through DDK. That type fixes the value range and
 * takes its unit name from one shared UnitConversion helper. Commands and user settings are tied
 * to the class's On_ and OnPreflight_ handlers, so running a command or changing a setting reaches
 * the device logic through those handlers. The Counts properties get no handlers here and all
 * share a single type object.
 */
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.VWD3000
{
	internal partial class VWD3000_Main
	{

		#region --- instantiate commands and properties ---
		//------------------------------------------------
        internal void CreateScanItems()
        {
            //............................................
            //Commands
            var objUnitConversions = new CmHelpers.UnitConversion();
            //............................................
            m_cmd_ScanBl = Device.CreateCommand("ScanBaseline", Mivotor.VWD3000.Properties.Resources.hidScanBaseline);
            // Daily audit level, like the other three commands and the integer wavelengths and
            // ScanSpeed below; the True wavelengths, step settings and Counts properties use
            // AuditLevel.Service instead.
            m_cmd_ScanBl.AuditLevel = AuditLevel.Daily;
            // Running ScanBaseline from a program or the user interface calls On_ScanBl.
            m_cmd_ScanBl.OnCommand += On_ScanBl;
            // Only ScanBaseline and Scan set ImmediateNotReady; ClearBaseline and StopScan keep
            // the default.
            m_cmd_ScanBl.ImmediateNotReady = true;
            // A preflight handler sits next to the run handler, so the command is also checked
            // through OnPreflight_ScanBl, the same pairing that Scan gets below.
            m_cmd_ScanBl.OnPreflightCommand += OnPreflight_ScanBl;
            //............................................
            m_cmd_BLC = Device.CreateCommand("ClearBaseline", Mivotor.VWD3000.Properties.Resources.hidClearBaseline);
            m_cmd_BLC.AuditLevel = AuditLevel.Daily;
            // ClearBaseline has no preflight handler, so On_BLC is the only code that reacts to
            // it.
            m_cmd_BLC.OnCommand += On_BLC;
            //............................................
            m_cmd_Scan = Device.CreateCommand("Scan", Mivotor.VWD3000.Properties.Resources.hidScan);
            m_cmd_Scan.AuditLevel = AuditLevel.Daily;
            m_cmd_Scan.OnCommand += On_Scan;
            m_cmd_Scan.ImmediateNotReady = true;
            // Scan gets the same pair of run and preflight handlers as ScanBaseline, with
            // OnPreflight_Scan doing the check.
            m_cmd_Scan.OnPreflightCommand += OnPreflight_Scan;

            //............................................
            // Properties
            Mivotor.Chromeleon.Symbols.ITypeDouble objITypeDoubleNM;
            //............................................
            objITypeDoubleNM = DDK.CreateDouble(190, 900, 1);//1nm
            // Every item in this method takes its unit name from the single objUnitConversions
            // instance; here it is the nanometre.
            objITypeDoubleNM.Unit = objUnitConversions.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Nanometer);
            // ScanStartWavelengthTrue holds a double from 190 to 900 nm, unlike the integer
            // ScanStartWavelength below, and gets no set handler here; it reuses the
            // start-wavelength help text.
            m_prop_52 = Device.CreateProperty("ScanStartWavelengthTrue", Mivotor.VWD3000.Properties.Resources.hidScanStartWavelength, objITypeDoubleNM);
            // Service level keeps this entry apart from the Daily-level integer start wavelength.
            m_prop_52.AuditLevel = AuditLevel.Service;
            //............................................
            objITypeDoubleNM = DDK.CreateDouble(190, 900, 1);//1nm            
            // A new type object is built for the end value instead of reusing the start one, so a
            // later change to one range leaves the other untouched.
            objITypeDoubleNM.Unit = objUnitConversions.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Nanometer);
            // ScanEndWavelengthTrue mirrors the start entry, with the same 190 to 900 range and
            // the end-wavelength help text.
            m_prop_53 = Device.CreateProperty("ScanEndWavelengthTrue", Mivotor.VWD3000.Properties.Resources.hidScanEndWavelength, objITypeDoubleNM);
            m_prop_53.AuditLevel = AuditLevel.Service;
            //............................................
            var objITypeInt32NM = DDK.CreateInt(MIN_WAVELENGTH, MAX_WAVELENGTH); //1nm
            // The integer wavelengths are bounded by MIN_WAVELENGTH and MAX_WAVELENGTH rather than
            // by the fixed 190 and 900 used for the True entries above.
            objITypeInt32NM.Unit = objUnitConversions.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Nanometer);
            m_prop_ScanStartWavelength = Device.CreateProperty("ScanStartWavelength", Mivotor.VWD3000.Properties.Resources.hidScanStartWavelength, objITypeInt32NM);
            m_prop_ScanStartWavelength.AuditLevel = AuditLevel.Daily;
            // Setting ScanStartWavelength calls On_ScanStartWavelength; no preflight handler is
            // attached, unlike ScanSpeed.
            m_prop_ScanStartWavelength.OnSetProperty += On_ScanStartWavelength;
            //............................................
            objITypeInt32NM = DDK.CreateInt(MIN_WAVELENGTH, MAX_WAVELENGTH);//1nm
            // Rebuilt rather than shared, as with the double pair above, so start and end keep
            // separate type objects.
            objITypeInt32NM.Unit = objUnitConversions.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Nanometer);
            m_prop_ScanEndWavelength = Device.CreateProperty("ScanEndWavelength", Mivotor.VWD3000.Properties.Resources.hidScanEndWavelength, objITypeInt32NM);
            m_prop_ScanEndWavelength.AuditLevel = AuditLevel.Daily;
            // Changes to ScanEndWavelength go to On_ScanEndWavelength, again without a preflight
            // handler.
            m_prop_ScanEndWavelength.OnSetProperty += On_ScanEndWavelength;
            //............................................
            var objITypeDoubleNm = DDK.CreateDouble(0.5, 10, 1);//.1 nm
            // Step size is a double from 0.5 to 10 nm; an entry of 2.5 lies inside that range,
            // while 0.4 or 12 fall outside it.
            objITypeDoubleNm.Unit = objUnitConversions.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Nanometer);
            m_prop_ScanStepSize = Device.CreateProperty("ScanStepSize", Properties.Resources.hidScanStepSize, objITypeDoubleNm);
            // Service level, like the step duration below, while the start, end and speed settings
            // are Daily.
            m_prop_ScanStepSize.AuditLevel = AuditLevel.Service;
            // Changes to ScanStepSize go to On_54.
            m_prop_ScanStepSize.OnSetProperty += On_54;
            //............................................
            var objITypeInt32Ms = DDK.CreateInt(20, 10000);//ms
            // Step duration is an integer from 20 to 10000 with the millisecond unit, so 20 ms is
            // the shortest step the type admits and 10000 ms the longest.
            objITypeInt32Ms.Unit = objUnitConversions.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Milliseconds);
            m_prop_ScanStepDuration = Device.CreateProperty("ScanStepDuration", Properties.Resources.hidScanStepDuration, objITypeInt32Ms);
            m_prop_ScanStepDuration.AuditLevel = AuditLevel.Service;
            // Changes to ScanStepDuration go to On_55.
            m_prop_ScanStepDuration.OnSetProperty += On_55;
            //............................................
            var objITypeInt32nmPerSec = DDK.CreateInt(1, 33);
            // The speed type is an integer from 1 to 33 that also carries five named values; User
            // is bound to 0.
            objITypeInt32nmPerSec.AddNamedValue("User", 0);
            objITypeInt32nmPerSec.AddNamedValue("Slow", 1);
            objITypeInt32nmPerSec.AddNamedValue("Medium", 5);
            objITypeInt32nmPerSec.AddNamedValue("Fast", 10);
            objITypeInt32nmPerSec.AddNamedValue("Max", 33);
            // NamedValuesOnly is set after all names are added, so the speed is offered through
            // those names: Slow stands for 1, Medium for 5, Fast for 10 and Max for 33, the top of
            // the range.
            objITypeInt32nmPerSec.NamedValuesOnly = true;
            //............................................
            m_prop_ScanSpeed = Device.CreateProperty("ScanSpeed", Mivotor.VWD3000.Properties.Resources.hidScanSpeed, objITypeInt32nmPerSec);
            m_prop_ScanSpeed.AuditLevel = AuditLevel.Daily;
            // A new speed value is applied through On_ScanSpeed.
            m_prop_ScanSpeed.OnSetProperty += On_ScanSpeed;
            // ScanSpeed is the only scan setting here that has a preflight handler as well as a
            // set handler.
            m_prop_ScanSpeed.OnPreflightSetProperty += OnPreflight_ScanSpeed;
            //............................................
            m_cmd_StopScan = Device.CreateCommand("StopScan", Mivotor.VWD3000.Properties.Resources.hidStopScan);
            m_cmd_StopScan.AuditLevel = AuditLevel.Daily;
            // StopScan has only a run handler, On_StopScan, and neither ImmediateNotReady nor a
            // preflight handler.
            m_cmd_StopScan.OnCommand += On_StopScan;
            //............................................
            //Scan data
            //............................................
            var objITypeDoubleNFO = DDK.CreateDouble(0, 999999.9, 0);
            // One type object, a double from 0 to 999999.9 with the NanometerForOptSys unit, is
            // passed to all forty-eight Counts properties below, so a change to its range or unit
            // here applies to every one of them.
            objITypeDoubleNFO.Unit = objUnitConversions.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.NanometerForOptSys);
            // Each Counts name is built from a band, a Measm or Ref side and an optional Max, Avg
            // or Min suffix; this first group of twelve has no suffix.
            m_prop_190_210_Measm = Device.CreateProperty("Counts_190_210_Measm", Properties.Resources.hidCounts_190_210_Measm, objITypeDoubleNFO);
            m_prop_190_210_Measm.AuditLevel = AuditLevel.Service;
            // ExcludeFromSymbolTable is set only on the twelve suffix-free Counts properties; the
            // Max, Avg and Min groups leave it unset.
            m_prop_190_210_Measm.ExcludeFromSymbolTable = true;
            m_prop_210_250_Measm = Device.CreateProperty("Counts_210_250_Measm", Properties.Resources.hidCounts_210_250_Measm, objITypeDoubleNFO);
            m_prop_210_250_Measm.AuditLevel = AuditLevel.Service;
            m_prop_210_250_Measm.ExcludeFromSymbolTable = true;
            m_prop_250_300_Measm = Device.CreateProperty("Counts_250_300_Measm", Properties.Resources.hidCounts_250_300_Measm, objITypeDoubleNFO);
            m_prop_250_300_Measm.AuditLevel = AuditLevel.Service;
            m_prop_250_300_Measm.ExcludeFromSymbolTable = true;
            m_prop_300_600_Measm = Device.CreateProperty("Counts_300_600_Measm", Properties.Resources.hidCounts_300_600_Measm, objITypeDoubleNFO);
            m_prop_300_600_Measm.AuditLevel = AuditLevel.Service;
            m_prop_300_600_Measm.ExcludeFromSymbolTable = true;
            //............................................
            m_prop_190_210_Ref = Device.CreateProperty("Counts_190_210_Ref", Properties.Resources.hidCounts_190_210_Ref, objITypeDoubleNFO);
            m_prop_190_210_Ref.AuditLevel = AuditLevel.Service;
            m_prop_190_210_Ref.ExcludeFromSymbolTable = true;
            m_prop_210_250_Ref = Device.CreateProperty("Counts_210_250_Ref", Properties.Resources.hidCounts_210_250_Ref, objITypeDoubleNFO);
            m_prop_210_250_Ref.AuditLevel = AuditLevel.Service;
            m_prop_210_250_Ref.ExcludeFromSymbolTable = true;
            m_prop_250_300_Ref = Device.CreateProperty("Counts_250_300_Ref", Properties.Resources.hidCounts_250_300_Ref, objITypeDoubleNFO);
            m_prop_250_300_Ref.AuditLevel = AuditLevel.Service;
            m_prop_250_300_Ref.ExcludeFromSymbolTable = true;
            m_prop_300_600_Ref = Device.CreateProperty("Counts_300_600_Ref", Properties.Resources.hidCounts_300_600_Ref, objITypeDoubleNFO);
            m_prop_300_600_Ref.AuditLevel = AuditLevel.Service;
            m_prop_300_600_Ref.ExcludeFromSymbolTable = true;
            //............................................
            m_prop_400_500_Measm = Device.CreateProperty("Counts_400_500_Measm", Properties.Resources.hidCounts_400_500_Measm, objITypeDoubleNFO);
            m_prop_400_500_Measm.AuditLevel = AuditLevel.Service;
            m_prop_400_500_Measm.ExcludeFromSymbolTable = true;
            m_prop_500_900_Measm = Device.CreateProperty("Counts_500_900_Measm", Properties.Resources.hidCounts_500_900_Measm, objITypeDoubleNFO);
            m_prop_500_900_Measm.AuditLevel = AuditLevel.Service;
            m_prop_500_900_Measm.ExcludeFromSymbolTable = true;
            //............................................
            m_prop_400_500_Ref = Device.CreateProperty("Counts_400_500_Ref", Properties.Resources.hidCounts_400_500_Ref, objITypeDoubleNFO);
            m_prop_400_500_Ref.AuditLevel = AuditLevel.Service;
            m_prop_400_500_Ref.ExcludeFromSymbolTable = true;
            m_prop_500_900_Ref = Device.CreateProperty("Counts_500_900_Ref", Properties.Resources.hidCounts_500_900_Ref, objITypeDoubleNFO);
            m_prop_500_900_Ref.AuditLevel = AuditLevel.Service;
            m_prop_500_900_Ref.ExcludeFromSymbolTable = true;

            
            // The Max group reuses the help texts of the matching suffix-free properties; for
            // example Counts_190_210_Measm_Max shows the same help as Counts_190_210_Measm.
            m_prop_190_210_Measm_Max = Device.CreateProperty("Counts_190_210_Measm_Max", Properties.Resources.hidCounts_190_210_Measm, objITypeDoubleNFO);
            m_prop_190_210_Measm_Max.AuditLevel = AuditLevel.Service;
            m_prop_210_250_Measm_Max = Device.CreateProperty("Counts_210_250_Measm_Max", Properties.Resources.hidCounts_210_250_Measm, objITypeDoubleNFO);
            m_prop_210_250_Measm_Max.AuditLevel = AuditLevel.Service;
            m_prop_250_300_Measm_Max = Device.CreateProperty("Counts_250_300_Measm_Max", Properties.Resources.hidCounts_250_300_Measm, objITypeDoubleNFO);
            m_prop_250_300_Measm_Max.AuditLevel = AuditLevel.Service;
            m_prop_300_600_Measm_Max = Device.CreateProperty("Counts_300_600_Measm_Max", Properties.Resources.hidCounts_300_600_Measm, objITypeDoubleNFO);
            m_prop_300_600_Measm_Max.AuditLevel = AuditLevel.Service;
            //............................................
            m_prop_190_210_Ref_Max = Device.CreateProperty("Counts_190_210_Ref_Max", Properties.Resources.hidCounts_190_210_Ref, objITypeDoubleNFO);
            m_prop_190_210_Ref_Max.AuditLevel = AuditLevel.Service;
            m_prop_210_250_Ref_Max = Device.CreateProperty("Counts_210_250_Ref_Max", Properties.Resources.hidCounts_210_250_Ref, objITypeDoubleNFO);
            m_prop_210_250_Ref_Max.AuditLevel = AuditLevel.Service;
            m_prop_250_300_Ref_Max = Device.CreateProperty("Counts_250_300_Ref_Max", Properties.Resources.hidCounts_250_300_Ref, objITypeDoubleNFO);
            m_prop_250_300_Ref_Max.AuditLevel = AuditLevel.Service;
            m_prop_300_600_Ref_Max = Device.CreateProperty("Counts_300_600_Ref_Max", Properties.Resources.hidCounts_300_600_Ref, objITypeDoubleNFO);
            m_prop_300_600_Ref_Max.AuditLevel = AuditLevel.Service;
            //............................................
            m_prop_400_500_Measm_Max = Device.CreateProperty("Counts_400_500_Measm_Max", Properties.Resources.hidCounts_400_500_Measm, objITypeDoubleNFO);
            m_prop_400_500_Measm_Max.AuditLevel = AuditLevel.Service;
            m_prop_500_900_Measm_Max = Device.CreateProperty("Counts_500_900_Measm_Max", Properties.Resources.hidCounts_500_900_Measm, objITypeDoubleNFO);
            m_prop_500_900_Measm_Max.AuditLevel = AuditLevel.Service;
            //............................................
            m_prop_400_500_Ref_Max = Device.CreateProperty("Counts_400_500_Ref_Max", Properties.Resources.hidCounts_400_500_Ref, objITypeDoubleNFO);
            m_prop_400_500_Ref_Max.AuditLevel = AuditLevel.Service;
            m_prop_500_900_Ref_Max = Device.CreateProperty("Counts_500_900_Ref_Max", Properties.Resources.hidCounts_500_900_Ref, objITypeDoubleNFO);
            m_prop_500_900_Ref_Max.AuditLevel = AuditLevel.Service;

            
            // The Avg group repeats the Max layout: twelve properties on the same bands, with the
            // same help texts and Service level, and no symbol-table exclusion.
            m_prop_190_210_Measm_Avg = Device.CreateProperty("Counts_190_210_Measm_Avg", Properties.Resources.hidCounts_190_210_Measm, objITypeDoubleNFO);
            m_prop_190_210_Measm_Avg.AuditLevel = AuditLevel.Service;
            m_prop_210_250_Measm_Avg = Device.CreateProperty("Counts_210_250_Measm_Avg", Properties.Resources.hidCounts_210_250_Measm, objITypeDoubleNFO);
            m_prop_210_250_Measm_Avg.AuditLevel = AuditLevel.Service;
            m_prop_250_300_Measm_Avg = Device.CreateProperty("Counts_250_300_Measm_Avg", Properties.Resources.hidCounts_250_300_Measm, objITypeDoubleNFO);
            m_prop_250_300_Measm_Avg.AuditLevel = AuditLevel.Service;
            m_prop_300_600_Measm_Avg = Device.CreateProperty("Counts_300_600_Measm_Avg", Properties.Resources.hidCounts_300_600_Measm, objITypeDoubleNFO);
            m_prop_300_600_Measm_Avg.AuditLevel = AuditLevel.Service;
            //............................................
            m_prop_190_210_Ref_Avg = Device.CreateProperty("Counts_190_210_Ref_Avg", Properties.Resources.hidCounts_190_210_Ref, objITypeDoubleNFO);
            m_prop_190_210_Ref_Avg.AuditLevel = AuditLevel.Service;
            m_prop_210_250_Ref_Avg = Device.CreateProperty("Counts_210_250_Ref_Avg", Properties.Resources.hidCounts_210_250_Ref, objITypeDoubleNFO);
            m_prop_210_250_Ref_Avg.AuditLevel = AuditLevel.Service;
            m_prop_250_300_Ref_Avg = Device.CreateProperty("Counts_250_300_Ref_Avg", Properties.Resources.hidCounts_250_300_Ref, objITypeDoubleNFO);
            m_prop_250_300_Ref_Avg.AuditLevel = AuditLevel.Service;
            m_prop_300_600_Ref_Avg = Device.CreateProperty("Counts_300_600_Ref_Avg", Properties.Resources.hidCounts_300_600_Ref, objITypeDoubleNFO);
            m_prop_300_600_Ref_Avg.AuditLevel = AuditLevel.Service;
            //............................................
            m_prop_400_500_Measm_Avg = Device.CreateProperty("Counts_400_500_Measm_Avg", Properties.Resources.hidCounts_400_500_Measm, objITypeDoubleNFO);
            m_prop_400_500_Measm_Avg.AuditLevel = AuditLevel.Service;
            m_prop_500_900_Measm_Avg = Device.CreateProperty("Counts_500_900_Measm_Avg", Properties.Resources.hidCounts_500_900_Measm, objITypeDoubleNFO);
            m_prop_500_900_Measm_Avg.AuditLevel = AuditLevel.Service;
            //............................................
            m_prop_400_500_Ref_Avg = Device.CreateProperty("Counts_400_500_Ref_Avg", Properties.Resources.hidCounts_400_500_Ref, objITypeDoubleNFO);
            m_prop_400_500_Ref_Avg.AuditLevel = AuditLevel.Service;
            m_prop_500_900_Ref_Avg = Device.CreateProperty("Counts_500_900_Ref_Avg", Properties.Resources.hidCounts_500_900_Ref, objITypeDoubleNFO);
            m_prop_500_900_Ref_Avg.AuditLevel = AuditLevel.Service;

            
            // The Min group completes the set; with the suffix-free, Max and Avg groups this gives
            // four groups of twelve, forty-eight Counts properties all sharing objITypeDoubleNFO.
            m_prop_190_210_Measm_Min = Device.CreateProperty("Counts_190_210_Measm_Min", Properties.Resources.hidCounts_190_210_Measm, objITypeDoubleNFO);
            m_prop_190_210_Measm_Min.AuditLevel = AuditLevel.Service;
            m_prop_210_250_Measm_Min = Device.CreateProperty("Counts_210_250_Measm_Min", Properties.Resources.hidCounts_210_250_Measm, objITypeDoubleNFO);
            m_prop_210_250_Measm_Min.AuditLevel = AuditLevel.Service;
            m_prop_250_300_Measm_Min = Device.CreateProperty("Counts_250_300_Measm_Min", Properties.Resources.hidCounts_250_300_Measm, objITypeDoubleNFO);
            m_prop_250_300_Measm_Min.AuditLevel = AuditLevel.Service;
            m_prop_300_600_Measm_Min = Device.CreateProperty("Counts_300_600_Measm_Min", Properties.Resources.hidCounts_300_600_Measm, objITypeDoubleNFO);
            m_prop_300_600_Measm_Min.AuditLevel = AuditLevel.Service;
            //............................................
            m_prop_190_210_Ref_Min = Device.CreateProperty("Counts_190_210_Ref_Min", Properties.Resources.hidCounts_190_210_Ref, objITypeDoubleNFO);
            m_prop_190_210_Ref_Min.AuditLevel = AuditLevel.Service;
            m_prop_210_250_Ref_Min = Device.CreateProperty("Counts_210_250_Ref_Min", Properties.Resources.hidCounts_210_250_Ref, objITypeDoubleNFO);
            m_prop_210_250_Ref_Min.AuditLevel = AuditLevel.Service;
            m_prop_250_300_Ref_Min = Device.CreateProperty("Counts_250_300_Ref_Min", Properties.Resources.hidCounts_250_300_Ref, objITypeDoubleNFO);
            m_prop_250_300_Ref_Min.AuditLevel = AuditLevel.Service;
            m_prop_300_600_Ref_Min = Device.CreateProperty("Counts_300_600_Ref_Min", Properties.Resources.hidCounts_300_600_Ref, objITypeDoubleNFO);
            m_prop_300_600_Ref_Min.AuditLevel = AuditLevel.Service;
            //............................................
            m_prop_400_500_Measm_Min = Device.CreateProperty("Counts_400_500_Measm_Min", Properties.Resources.hidCounts_400_500_Measm, objITypeDoubleNFO);
            m_prop_400_500_Measm_Min.AuditLevel = AuditLevel.Service;
            m_prop_500_900_Measm_Min = Device.CreateProperty("Counts_500_900_Measm_Min", Properties.Resources.hidCounts_500_900_Measm, objITypeDoubleNFO);
            m_prop_500_900_Measm_Min.AuditLevel = AuditLevel.Service;
            //............................................
            m_prop_400_500_Ref_Min = Device.CreateProperty("Counts_400_500_Ref_Min", Properties.Resources.hidCounts_400_500_Ref, objITypeDoubleNFO);
            m_prop_400_500_Ref_Min.AuditLevel = AuditLevel.Service;
            // Last Counts property; none of the forty-eight gets a set or preflight handler in
            // this method.
            m_prop_500_900_Ref_Min = Device.CreateProperty("Counts_500_900_Ref_Min", Properties.Resources.hidCounts_500_900_Ref, objITypeDoubleNFO);
            m_prop_500_900_Ref_Min.AuditLevel = AuditLevel.Service;


        }

		#endregion		
	}
}
