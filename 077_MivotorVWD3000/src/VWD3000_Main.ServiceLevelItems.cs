/*
 * Registers the device's service-level symbols through the DDK symbol API. These are enumerated
 * state and filter properties, a raw command-string command, four wavelength channels with enable
 * flags, relays, inputs, debug values, holmium oxide ratio values, a feature-capability value, and
 * three commands that stage firmware property values. CreateServiceLevelItems builds each symbol's
 * type, creates the symbol, sets AuditLevel.Ordinary, and hooks a handler for some symbols; the
 * handlers live in other parts of the class. Visibility depends on two configuration checks:
 * IsAdditionalDebugInfoConfigured hides many symbols when it is false, and IsVWD3100 hides the B,
 * C and D wavelength symbols. The method also resets m_firmwarePropertyBuffer, the slot array that
 * the firmware property commands work against.
 */
namespace Mivotor.VWD3000
{
    using Mivotor.Chromeleon.Symbols;
    using System;

    internal partial class VWD3000_Main
    {
        /// <summary>
        /// Each symbol follows the same steps: build its type, create it with a resource help text,
        /// set its audit level, set ExcludeFromSymbolTable where needed, then attach a handler if
        /// it has one. The m_prop_ and m_cmd_ fields receive their values here, so code that reads
        /// them depends on this method having run first.
        /// </summary>
        internal void CreateServiceLevelItems()
        {
            // One converter instance supplies the nanometer unit name for all four wavelength
            // types below.
            CmHelpers.UnitConversion unitConversion = new CmHelpers.UnitConversion();
            // The named values map every integer in the range 0..2 to a label, so AcqState has
            // exactly three states: 0 is Stopped, 1 is Running and 2 is Stopping.
            ITypeInt type = DDK.CreateInt(0L, 2L);
            type.AddNamedValue("Stopped", 0L);
            type.AddNamedValue("Running", 1L);
            type.AddNamedValue("Stopping", 2L);
            // Writes to AcqState go to On_AcqState through the OnSetProperty hookup two lines
            // down. Without that hookup a set request would reach no driver code.
            this.m_prop_acqState = this.Device.CreateProperty("AcqState", Properties.Resources.hidAcqState, type);
            this.m_prop_acqState.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_acqState.OnSetProperty += new SetPropertyEventHandler(this.On_AcqState);
            // The upper bound 0x5f5e0ff is 99,999,999. Only 0 and 1 carry names, so any other
            // number in the range is still accepted, just without a label.
            ITypeInt type2 = DDK.CreateInt(0L, 0x5f5e0ffL);
            type2.AddNamedValue("NoService", 0L);
            type2.AddNamedValue("Service", 1L);
            this.m_prop_serviceCode = this.Device.CreateProperty("ServiceCode", Properties.Resources.hidServiceCode, type2);
            this.m_prop_serviceCode.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_serviceCode.OnSetProperty += new SetPropertyEventHandler(this.On_ServiceCode);
            // The range starts at -1 so that the UserDefined value fits next to Off, Lowpass and
            // Bessel. For example, a request of 2 selects Bessel, and a request of 3 falls outside
            // the range.
            ITypeInt type3 = DDK.CreateInt(-1L, 2L);
            type3.AddNamedValue("UserDefined", -1L);
            type3.AddNamedValue("Off", 0L);
            type3.AddNamedValue("Lowpass", 1L);
            type3.AddNamedValue("Bessel", 2L);
            this.m_prop_filter = this.Device.CreateProperty("FilterType", Properties.Resources.hidFilterType, type3);
            this.m_prop_filter.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_filter.OnSetProperty += new SetPropertyEventHandler(this.On_Filter);
            // The audit level is set after the handler is attached here, unlike the properties
            // above, but both happen before the method returns.
            this.m_cmd_CmdString = this.Device.CreateCommand("CmdString", Properties.Resources.hidCmdString);
            this.m_cmd_CmdString.OnCommand += new CommandEventHandler(this.On_CmdString);
            this.m_cmd_CmdString.AuditLevel = AuditLevel.Ordinary;
            // 0x100 allows strings of up to 256 characters. Because the parameter is marked
            // Required, the command cannot be issued without a String argument.
            ITypeString type5 = DDK.CreateString(0x100);
            IParameter parameter5 = this.m_cmd_CmdString.AddParameter("String", Properties.Resources.hidString, type5);
            parameter5.Required = true;
            // The range 0..0xffff is 0..65535. This one type object serves all four Dummy
            // properties, and each of them gets its own handler (On_DummyA to On_DummyD).
            ITypeInt type6 = DDK.CreateInt(0L, 0xffffL);
            this.m_prop_dummyA = this.Device.CreateProperty("Dummy_A", Properties.Resources.hidDummy_A, type6);
            // The property is excluded from the symbol table unless additional debug info is
            // configured. The same negated test is repeated for every debug-only symbol below.
            this.m_prop_dummyA.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_dummyA.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_dummyA.OnSetProperty += new SetPropertyEventHandler(this.On_DummyA);
            this.m_prop_dummyB = this.Device.CreateProperty("Dummy_B", Properties.Resources.hidDummy_B, type6);
            this.m_prop_dummyB.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_dummyB.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_dummyB.OnSetProperty += new SetPropertyEventHandler(this.On_DummyB);
            this.m_prop_dummyC = this.Device.CreateProperty("Dummy_C", Properties.Resources.hidDummy_C, type6);
            this.m_prop_dummyC.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_dummyC.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_dummyC.OnSetProperty += new SetPropertyEventHandler(this.On_DummyC);
            this.m_prop_dummyD = this.Device.CreateProperty("Dummy_D", Properties.Resources.hidDummy_D, type6);
            this.m_prop_dummyD.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_dummyD.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_dummyD.OnSetProperty += new SetPropertyEventHandler(this.On_DummyD);
            // The range is 190.0 to 900.0 nanometers with precision 1. Each of the four wavelength
            // channels builds its own identical type rather than sharing one.
            ITypeDouble type7 = DDK.CreateDouble(190.0, 900.0, 1);
            type7.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Nanometer);
            // Wavelength_A is the only wavelength symbol whose ExcludeFromSymbolTable is not set
            // in this method. No OnSetProperty handler is attached to any wavelength symbol here.
            this.m_prop_38 = this.Device.CreateProperty("Wavelength_A", Properties.Resources.hidWavelength_A, type7);
            this.m_prop_38.AuditLevel = AuditLevel.Ordinary;
            ITypeInt type8 = DDK.CreateInt(0L, 1L);
            type8.AddNamedValue("Off", 0L);
            type8.AddNamedValue("On", 1L);
            this.m_prop_38E = this.Device.CreateProperty("WavelengthEnabled_A", Properties.Resources.hidWavelengthEnabled_A, type8);
            this.m_prop_38E.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_38E.AuditLevel = AuditLevel.Ordinary;
            ITypeDouble type9 = DDK.CreateDouble(190.0, 900.0, 1);
            type9.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Nanometer);
            this.m_prop_39 = this.Device.CreateProperty("Wavelength_B", Properties.Resources.hidWavelength_B, type9);
            // Channel B's wavelength is hidden only on a VWD3100 configuration. Additional debug
            // info plays no part here, unlike its enable flag.
            this.m_prop_39.ExcludeFromSymbolTable = this.Driver.Cfg.IsVWD3100();
            this.m_prop_39.AuditLevel = AuditLevel.Ordinary;
            ITypeInt type10 = DDK.CreateInt(0L, 1L);
            type10.AddNamedValue("Off", 0L);
            type10.AddNamedValue("On", 1L);
            this.m_prop_39E = this.Device.CreateProperty("WavelengthEnabled_B", Properties.Resources.hidWavelengthEnabled_B, type10);
            // The enable flag is hidden if either condition holds. For example, with debug info
            // configured on a VWD3100, the left side is false but IsVWD3100 is true, so the flag
            // is excluded.
            this.m_prop_39E.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured() || this.Driver.Cfg.IsVWD3100();
            this.m_prop_39E.AuditLevel = AuditLevel.Ordinary;
            ITypeDouble type11 = DDK.CreateDouble(190.0, 900.0, 1);
            type11.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Nanometer);
            this.m_prop_40 = this.Device.CreateProperty("Wavelength_C", Properties.Resources.hidWavelength_C, type11);
            // This is the same VWD3100-only rule as Wavelength_B.
            this.m_prop_40.ExcludeFromSymbolTable = this.Driver.Cfg.IsVWD3100();
            this.m_prop_40.AuditLevel = AuditLevel.Ordinary;
            ITypeInt type12 = DDK.CreateInt(0L, 1L);
            type12.AddNamedValue("Off", 0L);
            type12.AddNamedValue("On", 1L);
            this.m_prop_40E = this.Device.CreateProperty("WavelengthEnabled_C", Properties.Resources.hidWavelengthEnabled_C, type12);
            // This is the same two-part hiding rule as WavelengthEnabled_B. It stays visible only
            // with debug info configured and a configuration that is not a VWD3100.
            this.m_prop_40E.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured() || this.Driver.Cfg.IsVWD3100();
            this.m_prop_40E.AuditLevel = AuditLevel.Ordinary;
            ITypeDouble type13 = DDK.CreateDouble(190.0, 900.0, 1);
            type13.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Nanometer);
            this.m_prop_41 = this.Device.CreateProperty("Wavelength_D", Properties.Resources.hidWavelength_D, type13);
            this.m_prop_41.ExcludeFromSymbolTable = this.Driver.Cfg.IsVWD3100();
            this.m_prop_41.AuditLevel = AuditLevel.Ordinary;
            ITypeInt type14 = DDK.CreateInt(0L, 1L);
            type14.AddNamedValue("Off", 0L);
            type14.AddNamedValue("On", 1L);
            this.m_prop_41E = this.Device.CreateProperty("WavelengthEnabled_D", Properties.Resources.hidWavelengthEnabled_D, type14);
            this.m_prop_41E.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured() || this.Driver.Cfg.IsVWD3100();
            this.m_prop_41E.AuditLevel = AuditLevel.Ordinary;
            // Relays 1 to 4 each get an Off/On type and their own handler (On_90 to On_93). Each
            // is visible only with additional debug info.
            ITypeInt type15 = DDK.CreateInt(0L, 1L);
            type15.AddNamedValue("Off", 0L);
            type15.AddNamedValue("On", 1L);
            this.m_prop_90 = this.Device.CreateProperty("Relay_1", Properties.Resources.hidRelay_1, type15);
            this.m_prop_90.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_90.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_90.OnSetProperty += new SetPropertyEventHandler(this.On_90);
            ITypeInt type16 = DDK.CreateInt(0L, 1L);
            type16.AddNamedValue("Off", 0L);
            type16.AddNamedValue("On", 1L);
            this.m_prop_91 = this.Device.CreateProperty("Relay_2", Properties.Resources.hidRelay_2, type16);
            this.m_prop_91.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_91.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_91.OnSetProperty += new SetPropertyEventHandler(this.On_91);
            ITypeInt type17 = DDK.CreateInt(0L, 1L);
            type17.AddNamedValue("Off", 0L);
            type17.AddNamedValue("On", 1L);
            this.m_prop_92 = this.Device.CreateProperty("Relay_3", Properties.Resources.hidRelay_3, type17);
            this.m_prop_92.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_92.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_92.OnSetProperty += new SetPropertyEventHandler(this.On_92);
            ITypeInt type18 = DDK.CreateInt(0L, 1L);
            type18.AddNamedValue("Off", 0L);
            type18.AddNamedValue("On", 1L);
            this.m_prop_93 = this.Device.CreateProperty("Relay_4", Properties.Resources.hidRelay_4, type18);
            this.m_prop_93.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_93.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_93.OnSetProperty += new SetPropertyEventHandler(this.On_93);
            ITypeInt type19 = DDK.CreateInt(0L, 1L);
            type19.AddNamedValue("Off", 0L);
            type19.AddNamedValue("On", 1L);
            // Inputs 1 to 4 mirror the relay types but get no OnSetProperty handler in this
            // method.
            this.m_prop_106 = this.Device.CreateProperty("Input_1", Properties.Resources.hidInput_1, type19);
            this.m_prop_106.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_106.AuditLevel = AuditLevel.Ordinary;
            ITypeInt type20 = DDK.CreateInt(0L, 1L);
            type20.AddNamedValue("Off", 0L);
            type20.AddNamedValue("On", 1L);
            this.m_prop_107 = this.Device.CreateProperty("Input_2", Properties.Resources.hidInput_2, type20);
            this.m_prop_107.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_107.AuditLevel = AuditLevel.Ordinary;
            ITypeInt type21 = DDK.CreateInt(0L, 1L);
            type21.AddNamedValue("Off", 0L);
            type21.AddNamedValue("On", 1L);
            this.m_prop_108 = this.Device.CreateProperty("Input_3", Properties.Resources.hidInput_3, type21);
            this.m_prop_108.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_108.AuditLevel = AuditLevel.Ordinary;
            ITypeInt type22 = DDK.CreateInt(0L, 1L);
            type22.AddNamedValue("Off", 0L);
            type22.AddNamedValue("On", 1L);
            this.m_prop_109 = this.Device.CreateProperty("Input_4", Properties.Resources.hidInput_4, type22);
            this.m_prop_109.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_109.AuditLevel = AuditLevel.Ordinary;
            // CreateInt(0, 0) gives a range containing only 0. This single type object is passed
            // to every DebugN property that follows.
            ITypeInt type23 = DDK.CreateInt(0L, 0L);
            this.m_prop_200 = this.Device.CreateProperty("Debug1", Properties.Resources.hidDebug1, type23);
            this.m_prop_200.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_200.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_201 = this.Device.CreateProperty("Debug2", Properties.Resources.hidDebug2, type23);
            this.m_prop_201.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_201.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_202 = this.Device.CreateProperty("Debug3", Properties.Resources.hidDebug3, type23);
            this.m_prop_202.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_202.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_203 = this.Device.CreateProperty("Debug4", Properties.Resources.hidDebug4, type23);
            this.m_prop_203.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_203.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_204 = this.Device.CreateProperty("Debug5", Properties.Resources.hidDebug5, type23);
            this.m_prop_204.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_204.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_205 = this.Device.CreateProperty("Debug6", Properties.Resources.hidDebug6, type23);
            this.m_prop_205.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_205.AuditLevel = AuditLevel.Ordinary;
            // The numbering of these properties follows the field suffixes: m_prop_207 is Debug8
            // and m_prop_212 is Debug13. Keep the two in step when adding or renaming symbols.
            this.m_prop_207 = this.Device.CreateProperty("Debug8", Properties.Resources.hidDebug8, type23);
            this.m_prop_207.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_207.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_208 = this.Device.CreateProperty("Debug9", Properties.Resources.hidDebug9, type23);
            this.m_prop_208.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_208.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_209 = this.Device.CreateProperty("Debug10", Properties.Resources.hidDebug10, type23);
            this.m_prop_209.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_209.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_210 = this.Device.CreateProperty("Debug11", Properties.Resources.hidDebug11, type23);
            this.m_prop_210.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_210.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_212 = this.Device.CreateProperty("Debug13", Properties.Resources.hidDebug13, type23);
            this.m_prop_212.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_212.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_213 = this.Device.CreateProperty("Debug14", Properties.Resources.hidDebug14, type23);
            this.m_prop_213.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_213.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_214 = this.Device.CreateProperty("Debug15", Properties.Resources.hidDebug15, type23);
            this.m_prop_214.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_214.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_215 = this.Device.CreateProperty("Debug16", Properties.Resources.hidDebug16, type23);
            this.m_prop_215.ExcludeFromSymbolTable = !this.Driver.Cfg.IsAdditionalDebugInfoConfigured();
            this.m_prop_215.AuditLevel = AuditLevel.Ordinary;
            // The Measm and Ref average properties share this 0.0..1.0 type with precision 1, and
            // both use the same help-text resource. The maximum pair below is built the same way
            // with its own type.
            ITypeDouble type24 = DDK.CreateDouble(0.0, 1.0, 1);
            this.m_prop_HolmiumOxideRatioAverageM = this.Device.CreateProperty("HolmiumOxide_RatioAverageMeasm", Properties.Resources.hidHolmiumOxideRatioAverage, type24);
            this.m_prop_HolmiumOxideRatioAverageM.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_HolmiumOxideRatioAverageR = this.Device.CreateProperty("HolmiumOxide_RatioAverageRef", Properties.Resources.hidHolmiumOxideRatioAverage, type24);
            this.m_prop_HolmiumOxideRatioAverageR.AuditLevel = AuditLevel.Ordinary;
            ITypeDouble type25 = DDK.CreateDouble(0.0, 1.0, 1);
            this.m_prop_HolmiumOxideRatioMaximumM = this.Device.CreateProperty("HolmiumOxide_RatioMaximumMeasm", Properties.Resources.hidHolmiumOxideRatioMaximum, type25);
            this.m_prop_HolmiumOxideRatioMaximumM.AuditLevel = AuditLevel.Ordinary;
            this.m_prop_HolmiumOxideRatioMaximumR = this.Device.CreateProperty("HolmiumOxide_RatioMaximumRef", Properties.Resources.hidHolmiumOxideRatioMaximum, type25);
            this.m_prop_HolmiumOxideRatioMaximumR.AuditLevel = AuditLevel.Ordinary;
            // This uses the same 0..99,999,999 bounds as ServiceCode but defines no named values,
            // and no set handler is attached.
            ITypeInt type26 = DDK.CreateInt(0L, 0x5f5e0ffL);
            this.m_prop_featureCapabilities = this.Device.CreateProperty("FeatureCapabilities", Properties.Resources.hidFeatureCapabilities, type26);
            this.m_prop_featureCapabilities.AuditLevel = AuditLevel.Ordinary;
            // 0x15 is 21. The loop fills slots 0 to 20 with string.Empty, which matches the 0..20
            // range of the BufferFWProperty index parameter below.
            for (int i = 0; i < 0x15; i++)
            {
                // Slots start as empty strings rather than null, so whatever reads the buffer
                // later finds a string in each of the 21 positions.
                this.m_firmwarePropertyBuffer[i] = string.Empty;
            }
            // The firmware property commands are created through m_dev and m_ddk, while the
            // symbols above use this.Device and DDK.
            this.m_cmd_clearFWPropertyBuffer = this.m_dev.CreateCommand("ClearFWPropertyBuffer", "ClearFWPropertyBuffer");
            // ClearFWPropertyBuffer takes no parameters. Its handler,
            // ClearFWPropertyBuffer_OnCommand, is attached on the next line.
            this.m_cmd_clearFWPropertyBuffer.AuditLevel = AuditLevel.Ordinary;
            this.m_cmd_clearFWPropertyBuffer.OnCommand += new CommandEventHandler(this.ClearFWPropertyBuffer_OnCommand);
            // BufferFWProperty carries one index plus three value parameters: a string, an int and
            // a double. They are added in the order index, strValue, intValue, doubleValue.
            this.m_cmd_bufferFWProperty = this.m_dev.CreateCommand("BufferFWProperty", "BufferFWProperty");
            this.m_cmd_bufferFWProperty.AuditLevel = AuditLevel.Ordinary;
            // The bounds 0..20 keep any index inside the 21 buffer slots that were reset above.
            // For example, an index of 21 is outside the type's range.
            ITypeInt type27 = this.m_ddk.CreateInt(0L, 20L);
            // Labels passed as strValue can be up to 50 characters. SubmitFWProperty's token uses
            // the same limit.
            ITypeString tsLabel = this.m_ddk.CreateString(50);
            // intValue accepts -1,000,000,000 to 1,000,000,000, a narrower range than the
            // doubleValue bounds on the next line.
            ITypeInt type29 = this.m_ddk.CreateInt(-1000000000L, 1000000000L);
            // The bounds equal Int32.MinValue and Int32.MaxValue, and precision 0 means no
            // fractional digits. This matches the "double rounded as int" description given to the
            // parameter.
            ITypeDouble td = this.m_ddk.CreateDouble(-2147483648.0, 2147483647.0, 0);
            IParameter parameter1 = this.m_cmd_bufferFWProperty.AddParameter("index", "index", type27);
            IParameter parameter2 = this.m_cmd_bufferFWProperty.AddParameter("strValue", "strValue", tsLabel);
            IParameter parameter3 = this.m_cmd_bufferFWProperty.AddParameter("intValue", "intValue", type29);
            IParameter parameter4 = this.m_cmd_bufferFWProperty.AddParameter("doubleValue", "double rounded as int", td);
            this.m_cmd_bufferFWProperty.OnCommand += new CommandEventHandler(this.BufferFWProperty_OnCommand);
            // SubmitFWProperty's display name, "Assign Firmware Property", differs from its symbol
            // name. Its single parameter is a string token of up to 50 characters.
            this.m_cmd_submitFWProperty = this.m_dev.CreateCommand("SubmitFWProperty", "Assign Firmware Property");
            ITypeString type34 = this.m_ddk.CreateString(50);
            this.m_cmd_submitFWProperty.AuditLevel = AuditLevel.Ordinary;
            // Unlike CmdString's String parameter, the token parameter is not marked Required
            // here.
            this.m_cmd_submitFWProperty.AddParameter("token", "token", type34);
            // Submit_OnCommand handles this command. It is the last of the three firmware property
            // handlers wired in this method.
            this.m_cmd_submitFWProperty.OnCommand += new CommandEventHandler(this.Submit_OnCommand);
        }
    }
}
