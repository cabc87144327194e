//VWD3000_Main.cs

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using CmHelpers;

namespace Mivotor.VWD3000
{
    //--------------------------------------------------------------------
    internal partial class VWD3000_Main
    {
        /// <summary>
        /// Registers the service commands and read-only result properties for calibration,
        /// verification, peak finding and brimerel sensor replacement. The handlers On_WRDM, On_WRDD,
        /// On_FTest, On_FMCal, On_GMCal, On_Peak and On_GMTst must exist in another part of this
        /// partial class.
        /// </summary>
        internal void CreateCalibrationItems()
        {
            UnitConversion conv = new UnitConversion(); 

            // This command and the other calibration commands below are registered at
            // AuditLevel.Security, except WavelengthCalibration and WavelengthVerTest, which use
            // AuditLevel.Audit.
            m_cmd_WRDM = Device.CreateCommand("ReplaceBrimerelSensorDone", Properties.Resources.hidReplaceBrimerelSensorDone);
            m_cmd_WRDM.AuditLevel = AuditLevel.Security;
            m_cmd_WRDM.OnCommand += new CommandEventHandler(On_WRDM);
            m_cmd_WRDM.ImmediateNotReady = true;

            // The three named values cover each integer in the 0..2 range, so every value the
            // Which parameter accepts has a name; adding another sensor choice means raising the
            // upper bound and adding a named value together.
            ITypeInt type_l_wrd = DDK.CreateInt(0, 2);
            type_l_wrd.AddNamedValue("PowerSupply", 0);
            type_l_wrd.AddNamedValue("Ambient", 1);
            type_l_wrd.AddNamedValue("Lamphouse", 2);
            // Which is the only parameter of ReplaceBrimerelSensorDone, and it is marked Required.
            IParameter param_d_wrd = m_cmd_WRDM.AddParameter("Which", Properties.Resources.hidReplaceBrimerelSensorWhich, type_l_wrd);
            param_d_wrd.Required = true;

            // Unlike ReplaceBrimerelSensorDone, the prepare command gets no parameters, so no
            // sensor selection is declared for On_WRDD here.
            m_cmd_WRDD = Device.CreateCommand("ReplaceBrimerelSensorPrepare", Properties.Resources.hidReplaceBrimerelSensorPrepare);
            m_cmd_WRDD.AuditLevel = AuditLevel.Security;
            m_cmd_WRDD.OnCommand += new CommandEventHandler(On_WRDD);
            m_cmd_WRDD.ImmediateNotReady = true;


            // The fan and filter calibration commands follow the same pattern as the prepare
            // command: Security audit level, one handler, ImmediateNotReady set, and no
            // parameters.
            m_cmd_FTest = Device.CreateCommand("RunFanCalibration", Properties.Resources.hidRunFanCalibration);
            m_cmd_FTest.AuditLevel = AuditLevel.Security;
            m_cmd_FTest.OnCommand += new CommandEventHandler(On_FTest);
            m_cmd_FTest.ImmediateNotReady = true;

            m_cmd_FMCal = Device.CreateCommand("RunFilterCalibration", Properties.Resources.hidRunFilterCalibration);
            m_cmd_FMCal.AuditLevel = AuditLevel.Security;
            m_cmd_FMCal.OnCommand += new CommandEventHandler(On_FMCal);
            m_cmd_FMCal.ImmediateNotReady = true;

            // WavelengthCalibration is registered at AuditLevel.Audit rather than Security, and
            // like the fan and filter commands it declares no parameters.
            m_cmd_GMCal = Device.CreateCommand("WavelengthCalibration", Properties.Resources.hidWavelengthCalibration);
            m_cmd_GMCal.AuditLevel = AuditLevel.Audit;
			m_cmd_GMCal.OnCommand += new CommandEventHandler(On_GMCal);
			m_cmd_GMCal.ImmediateNotReady = true;


			// FindPeak is the only command set up in this method that takes a double parameter.
			m_cmd_Peak = Device.CreateCommand("FindPeak", Properties.Resources.hidFindPeak);
			m_cmd_Peak.OnCommand += new CommandEventHandler(On_Peak);
			m_cmd_Peak.ImmediateNotReady = true;
			m_cmd_Peak.AuditLevel = AuditLevel.Security;

			// The At type spans 190 to 900 nm with a third CreateDouble argument of 1, and it also
			// names the value 0 "Abort", so this one type carries both the wavelength span and the
			// named Abort entry.
			ITypeDouble type_d_PeakAt276 = DDK.CreateDouble(190, 900, 1);
			type_d_PeakAt276.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre);
			type_d_PeakAt276.AddNamedValue("Abort", 0);

			IParameter param_d_PeakAt = m_cmd_Peak.AddParameter("At", Properties.Resources.hidAt, type_d_PeakAt276);
			param_d_PeakAt.Required = true;

			// Peak, LastPeakMeasurement and LastPeakReference each get their own type object with
			// the same 190..900 nm settings but no named values, so unlike the At parameter none
			// of them has an Abort entry.
			ITypeDouble type_d_PeakAt277 = DDK.CreateDouble(190, 900, 1);
			type_d_PeakAt277.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre);
			// The field suffixes 219, 221 and 222 do not follow creation order or the property
			// names, so match fields to properties by the name string passed to CreateProperty.
			m_prop_219 = Device.CreateProperty("Peak", Properties.Resources.hidPeak, type_d_PeakAt277);
			m_prop_219.AuditLevel = AuditLevel.Security;

			ITypeDouble type_d_PeakAt243 = DDK.CreateDouble(190, 900, 1);
			type_d_PeakAt243.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre);
			m_prop_221 = Device.CreateProperty("LastPeakMeasurement", Properties.Resources.hidLastPeakMeasurement, type_d_PeakAt243);
			m_prop_221.AuditLevel = AuditLevel.Security;

            ITypeDouble type_d_PeakAt244 = DDK.CreateDouble(190, 900, 1);
			type_d_PeakAt244.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre);
			m_prop_222 = Device.CreateProperty("LastPeakReference", Properties.Resources.hidLastPeakReference, type_d_PeakAt244);
			m_prop_222.AuditLevel = AuditLevel.Security;


			// The four zero-order properties use a 0..2000 range in absorbance units instead of
			// nanometres; each gets its own type instance, so changing the range of one does not
			// change the others.
			ITypeDouble type_d_GMUC_R276 = DDK.CreateDouble(0, 2000, 1);
			type_d_GMUC_R276.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.AbsorbanceUnit);
			m_prop_47 = Device.CreateProperty("LastZeroOrderVIS", Properties.Resources.hidLastZeroOrderVIS, type_d_GMUC_R276);
			m_prop_47.AuditLevel = AuditLevel.Security;

			ITypeDouble type_d_GMUC_R277 = DDK.CreateDouble(0, 2000, 1);
			type_d_GMUC_R277.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.AbsorbanceUnit);
			m_prop_59 = Device.CreateProperty("LastZeroOrderUV", Properties.Resources.hidLastZeroOrderUV, type_d_GMUC_R277);
			m_prop_59.AuditLevel = AuditLevel.Security;

			ITypeDouble type_d_GMUC_R = DDK.CreateDouble(0, 2000, 1);
			type_d_GMUC_R.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.AbsorbanceUnit);
			m_prop_GMUC_R= Device.CreateProperty("LastZeroOrderReference", Properties.Resources.hidLastZeroOrderReference, type_d_GMUC_R);
			m_prop_GMUC_R.AuditLevel = AuditLevel.Security;

			ITypeDouble type_d_GMUC_M277 = DDK.CreateDouble(0, 2000, 1);
			type_d_GMUC_M277.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.AbsorbanceUnit);
			m_prop_GMUC_M = Device.CreateProperty("LastZeroOrderMeasurement", Properties.Resources.hidLastZeroOrderMeasurement, type_d_GMUC_M277);
			m_prop_GMUC_M.AuditLevel = AuditLevel.Security;

			// LastGMIResult is a plain integer from 0 to 65535 with no unit and no named values,
			// which is the range of an unsigned 16-bit value.
			ITypeInt type_l_206 = DDK.CreateInt(0, 65535);
			m_prop_206= Device.CreateProperty("LastGMIResult", Properties.Resources.hidLastGMIResult, type_l_206);
			m_prop_206.AuditLevel = AuditLevel.Security;

			ITypeDouble type_d_PeakAt280 = DDK.CreateDouble(0, 900, 1);
			type_d_PeakAt280.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre);
			// The line width is given a 0..900 nm range, since a width is not bounded below by
			// the 190 nm minimum of the peak positions.
			m_prop_211 = Device.CreateProperty("LastPeakLinewidth", Properties.Resources.hidLastPeakLinewidth, type_d_PeakAt280);
			m_prop_211.AuditLevel = AuditLevel.Security;






			// WavelengthVerTest and GMTst are two commands wired to the same On_GMTst handler and
			// the same help resource; they differ only in name and audit level (Audit versus
			// Security), so a change to On_GMTst affects both commands.
			m_cmd_WvlVal = Device.CreateCommand("WavelengthVerTest", Properties.Resources.hidWavelengthValidation);
			m_cmd_WvlVal.AuditLevel = AuditLevel.Audit;
			m_cmd_WvlVal.OnCommand += new CommandEventHandler(On_GMTst);
			m_cmd_WvlVal.ImmediateNotReady = true;

			m_cmd_GMTst = Device.CreateCommand("GMTst", Properties.Resources.hidWavelengthValidation);
			m_cmd_GMTst.AuditLevel = AuditLevel.Security;
			m_cmd_GMTst.OnCommand += new CommandEventHandler(On_GMTst);
			m_cmd_GMTst.ImmediateNotReady = true;

			// This type is used only by WavelengthVerTestResult; the identical type built next is
			// shared by the ten per-peak result properties, so the overall result and the per-peak
			// results can be changed independently.
			ITypeInt type_l_WvlValStatus = DDK.CreateInt(0, 1);
			type_l_WvlValStatus.AddNamedValue("Failed", 0);
			type_l_WvlValStatus.AddNamedValue("Passed", 1);
			m_prop_WvlValStatus = Device.CreateProperty("WavelengthVerTestResult", Properties.Resources.hidWvlValidationStatus, type_l_WvlValStatus);
			m_prop_WvlValStatus.AuditLevel = AuditLevel.Audit;

			ITypeInt type_l_WvlVal_Status = DDK.CreateInt(0, 1);
			type_l_WvlVal_Status.AddNamedValue("Failed", 0);
			type_l_WvlVal_Status.AddNamedValue("Passed", 1);


			// Three nanometre types with the same 190..900 range are built: one shared by the five
			// theoretical properties, one by the five measured and one by the five reference
			// properties.
			ITypeDouble type_d_WvlVal_Nom1 = DDK.CreateDouble(190, 900, 1);
			type_d_WvlVal_Nom1.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre);
			ITypeDouble type_d_WvlVal_Meas1 = DDK.CreateDouble(190, 900, 1);
			type_d_WvlVal_Meas1.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre);
			ITypeDouble type_d_WvlVal_Ref1 = DDK.CreateDouble(190, 900, 1);
			type_d_WvlVal_Ref1.Unit = conv.PhysUnitName(UnitConversion.PhysUnitEnum.Nanometre);

			// Each of the five groups below creates peak slots 1 to 5, and in every group slots 4
			// and 5 set ExcludeFromSymbolTable while slots 1 to 3 keep the default.
			m_prop_226_1 = Device.CreateProperty("WavelengthPeak1Theoretical", Properties.Resources.hidGrating_Val_Nom_1, type_d_WvlVal_Nom1);
			m_prop_226_1.AuditLevel = AuditLevel.Audit;
			m_prop_226_2 = Device.CreateProperty("WavelengthPeak2Theoretical", Properties.Resources.hidGrating_Val_Nom_2, type_d_WvlVal_Nom1);
			m_prop_226_2.AuditLevel = AuditLevel.Audit;
			m_prop_226_3 = Device.CreateProperty("WavelengthPeak3Theoretical", Properties.Resources.hidGrating_Val_Nom_3, type_d_WvlVal_Nom1);
			m_prop_226_3.AuditLevel = AuditLevel.Audit;
			m_prop_226_4 = Device.CreateProperty("WavelengthPeak4Theoretical", Properties.Resources.hidGrating_Val_Nom_4, type_d_WvlVal_Nom1);
			m_prop_226_4.AuditLevel = AuditLevel.Audit;
			m_prop_226_4.ExcludeFromSymbolTable = true;
			m_prop_226_5 = Device.CreateProperty("WavelengthPeak5Theoretical", Properties.Resources.hidGrating_Val_Nom_5, type_d_WvlVal_Nom1);
			m_prop_226_5.AuditLevel = AuditLevel.Audit;
			m_prop_226_5.ExcludeFromSymbolTable = true;

			// The measured wavelengths reuse the single type_d_WvlVal_Meas1 instance for all five
			// slots, at AuditLevel.Audit like the theoretical values.
			m_prop_227_1 = Device.CreateProperty("WavelengthPeak1Measured", Properties.Resources.hidGrating_Val_Measm_1, type_d_WvlVal_Meas1);
			m_prop_227_1.AuditLevel = AuditLevel.Audit;
			m_prop_227_2 = Device.CreateProperty("WavelengthPeak2Measured", Properties.Resources.hidGrating_Val_Measm_2, type_d_WvlVal_Meas1);
			m_prop_227_2.AuditLevel = AuditLevel.Audit;
			m_prop_227_3 = Device.CreateProperty("WavelengthPeak3Measured", Properties.Resources.hidGrating_Val_Measm_3, type_d_WvlVal_Meas1);
			m_prop_227_3.AuditLevel = AuditLevel.Audit;
			m_prop_227_4 = Device.CreateProperty("WavelengthPeak4Measured", Properties.Resources.hidGrating_Val_Measm_4, type_d_WvlVal_Meas1);
			m_prop_227_4.AuditLevel = AuditLevel.Audit;
			m_prop_227_4.ExcludeFromSymbolTable = true;
			m_prop_227_5 = Device.CreateProperty("WavelengthPeak5Measured", Properties.Resources.hidGrating_Val_Measm_5, type_d_WvlVal_Meas1);
			m_prop_227_5.AuditLevel = AuditLevel.Audit;
			m_prop_227_5.ExcludeFromSymbolTable = true;

			// The measurement result statuses share type_l_WvlVal_Status, so each slot maps 0 to
			// Failed and 1 to Passed.
			m_prop_225_1M = Device.CreateProperty("WavelengthPeak1ResultMeasm", Properties.Resources.hidGrating_Val_MeasmStat_1, type_l_WvlVal_Status);
			m_prop_225_1M.AuditLevel = AuditLevel.Audit;
			m_prop_225_2M = Device.CreateProperty("WavelengthPeak2ResultMeasm", Properties.Resources.hidGrating_Val_MeasmStat_2, type_l_WvlVal_Status);
			m_prop_225_2M.AuditLevel = AuditLevel.Audit;
			m_prop_225_3M = Device.CreateProperty("WavelengthPeak3ResultMeasm", Properties.Resources.hidGrating_Val_MeasmStat_3, type_l_WvlVal_Status);
			m_prop_225_3M.AuditLevel = AuditLevel.Audit;
			m_prop_225_4M = Device.CreateProperty("WavelengthPeak4ResultMeasm", Properties.Resources.hidGrating_Val_MeasmStat_4, type_l_WvlVal_Status);
			m_prop_225_4M.AuditLevel = AuditLevel.Audit;
			m_prop_225_4M.ExcludeFromSymbolTable = true;
			m_prop_225_5M = Device.CreateProperty("WavelengthPeak5ResultMeasm", Properties.Resources.hidGrating_Val_MeasmStat_5, type_l_WvlVal_Status);
			m_prop_225_5M.AuditLevel = AuditLevel.Audit;
			m_prop_225_5M.ExcludeFromSymbolTable = true;

			// The reference-side properties, both wavelengths and their result statuses, are
			// registered at AuditLevel.Security, whereas the theoretical, measured and
			// measurement-result properties use AuditLevel.Audit.
			m_prop_228_1 = Device.CreateProperty("WavelengthPeak1MeasuredRef", Properties.Resources.hidGrating_Val_Ref_1, type_d_WvlVal_Ref1);
			m_prop_228_1.AuditLevel = AuditLevel.Security;
			m_prop_228_2 = Device.CreateProperty("WavelengthPeak2MeasuredRef", Properties.Resources.hidGrating_Val_Ref_2, type_d_WvlVal_Ref1);
			m_prop_228_2.AuditLevel = AuditLevel.Security;
			m_prop_228_3 = Device.CreateProperty("WavelengthPeak3MeasuredRef", Properties.Resources.hidGrating_Val_Ref_3, type_d_WvlVal_Ref1);
			m_prop_228_3.AuditLevel = AuditLevel.Security;
			m_prop_228_4 = Device.CreateProperty("WavelengthPeak4MeasuredRef", Properties.Resources.hidGrating_Val_Ref_4, type_d_WvlVal_Ref1);
			m_prop_228_4.AuditLevel = AuditLevel.Security;
			m_prop_228_4.ExcludeFromSymbolTable = true;
			m_prop_228_5 = Device.CreateProperty("WavelengthPeak5MeasuredRef", Properties.Resources.hidGrating_Val_Ref_5, type_d_WvlVal_Ref1);
			m_prop_228_5.AuditLevel = AuditLevel.Security;
			m_prop_228_5.ExcludeFromSymbolTable = true;

			// Same five-slot layout as the measurement results, sharing type_l_WvlVal_Status, with
			// slots 4 and 5 again marked ExcludeFromSymbolTable.
			m_prop_225_1R = Device.CreateProperty("WavelengthPeak1ResultRef", Properties.Resources.hidGrating_Val_RefStat_1, type_l_WvlVal_Status);
			m_prop_225_1R.AuditLevel = AuditLevel.Security;
			m_prop_225_2R = Device.CreateProperty("WavelengthPeak2ResultRef", Properties.Resources.hidGrating_Val_RefStat_2, type_l_WvlVal_Status);
			m_prop_225_2R.AuditLevel = AuditLevel.Security;
			m_prop_225_3R = Device.CreateProperty("WavelengthPeak3ResultRef", Properties.Resources.hidGrating_Val_RefStat_3, type_l_WvlVal_Status);
			m_prop_225_3R.AuditLevel = AuditLevel.Security;
			m_prop_225_4R = Device.CreateProperty("WavelengthPeak4ResultRef", Properties.Resources.hidGrating_Val_RefStat_4, type_l_WvlVal_Status);
			m_prop_225_4R.AuditLevel = AuditLevel.Security;
			m_prop_225_4R.ExcludeFromSymbolTable = true;
			m_prop_225_5R = Device.CreateProperty("WavelengthPeak5ResultRef", Properties.Resources.hidGrating_Val_RefStat_5, type_l_WvlVal_Status);
			m_prop_225_5R.AuditLevel = AuditLevel.Security;
			m_prop_225_5R.ExcludeFromSymbolTable = true;


		}
	}
}
