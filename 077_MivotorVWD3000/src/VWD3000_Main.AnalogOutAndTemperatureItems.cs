/*
 * Builds the analog-output and temperature properties of a detector device through the Chromeleon
 * DDK, storing each created property in a field of this partial class. CreateAnalogOutItems makes
 * mode, offset and range properties for two analog channels, and CreateTemperatureItems makes
 * temperature read-out, nominal and internal-target properties. The helper methods build the value
 * types: integer types whose named values come from the static name tables, and double types
 * carrying a unit string. Settable properties get an OnSetProperty handler, while the rest only
 * receive a type and an audit level here. Device, DDK and Driver.Cfg must be usable when the
 * create methods run.
 */
namespace Mivotor.VWD3000
{
    using CmHelpers;
    using Mivotor.Chromeleon.DDK;
    using Mivotor.Chromeleon.Symbols;
    using Mivotor.VWD3000.Properties;

    internal partial class VWD3000_Main
    {
        /// <summary>
        /// CreateAnalogModeType uses each name's array index as its integer value, so "Ref_A" is 0
        /// and "Direct" is 12. Reordering or inserting entries shifts the values that the mode
        /// properties carry.
        /// </summary>
        private static readonly string[] AnalogModeNames =
        {
            "Ref_A", "Ref_B", "Ref_C", "Ref_D",
            "Measm_A", "Measm_B", "Measm_C", "Measm_D",
            "Abs_A", "Abs_B", "Abs_C", "Abs_D",
            "Direct"
        };

        /// <summary>
        /// CreateAnalogRangeType indexes these the same way as the mode names, so "1AU_per_1V" is 0
        /// and "5AU_per_10V" is 5.
        /// </summary>
        private static readonly string[] AnalogRangeNames =
        {
            "1AU_per_1V", "01AU_per_1V", "5AU_per_1V",
            "1AU_per_10V", "01AU_per_10V", "5AU_per_10V"
        };

        internal void CreateAnalogOutItems()
        {
            // The unit text is looked up once and shared by both offset types.
            UnitConversion unitConversion = new UnitConversion();
            string offsetUnit = unitConversion.PhysUnitName((UnitConversion.PhysUnitEnum)51);

            // CreateAnalogModeType is called once per property, so each channel gets a separate
            // type object holding the same thirteen named values.
            m_prop_123 = Device.CreateProperty("Analog1_Mode", Resources.hidAnalog1_Mode, CreateAnalogModeType());
            // When Driver.Cfg reports no DAC board, each analog property is hidden from the symbol
            // table but is still created and wired to its handler.
            m_prop_123.ExcludeFromSymbolTable = !Driver.Cfg.IsDACBoardConfigured();
            m_prop_123.AuditLevel = unchecked((AuditLevel)(-48));
            m_prop_123.OnSetProperty += On_123;

            m_prop_124 = Device.CreateProperty("Analog2_Mode", Resources.hidAnalog2_Mode, CreateAnalogModeType());
            m_prop_124.ExcludeFromSymbolTable = !Driver.Cfg.IsDACBoardConfigured();
            m_prop_124.AuditLevel = unchecked((AuditLevel)(-48));
            m_prop_124.OnSetProperty += On_124;

            // Each channel gets its own integer type instance, so a later change to one channel's
            // type does not reach the other.
            ITypeInt analog1OffsetType = DDK.CreateInt(5, 50);
            analog1OffsetType.Unit = offsetUnit;
            m_prop_125 = Device.CreateProperty("Analog1_Offset", Resources.hidAnalog1_Offset, analog1OffsetType);
            m_prop_125.ExcludeFromSymbolTable = !Driver.Cfg.IsDACBoardConfigured();
            m_prop_125.AuditLevel = unchecked((AuditLevel)(-48));
            m_prop_125.OnSetProperty += On_125;

            ITypeInt analog2OffsetType = DDK.CreateInt(5, 50);
            analog2OffsetType.Unit = offsetUnit;
            m_prop_126 = Device.CreateProperty("Analog2_Offset", Resources.hidAnalog2_Offset, analog2OffsetType);
            m_prop_126.ExcludeFromSymbolTable = !Driver.Cfg.IsDACBoardConfigured();
            m_prop_126.AuditLevel = unchecked((AuditLevel)(-48));
            m_prop_126.OnSetProperty += On_126;

            m_prop_127 = Device.CreateProperty("Analog1_Range", Resources.hidAnalog1_Range, CreateAnalogRangeType());
            m_prop_127.ExcludeFromSymbolTable = !Driver.Cfg.IsDACBoardConfigured();
            m_prop_127.AuditLevel = unchecked((AuditLevel)(-32));
            m_prop_127.OnSetProperty += On_127;

            m_prop_128 = Device.CreateProperty("Analog2_Range", Resources.hidAnalog2_Range, CreateAnalogRangeType());
            m_prop_128.ExcludeFromSymbolTable = !Driver.Cfg.IsDACBoardConfigured();
            m_prop_128.AuditLevel = unchecked((AuditLevel)(-32));
            m_prop_128.OnSetProperty += On_128;
        }

        internal void CreateTemperatureItems()
        {
            UnitConversion unitConversion = new UnitConversion();
            string temperatureUnit = unitConversion.PhysUnitName((UnitConversion.PhysUnitEnum)2);

            // The measured temperatures use bounds of -55 and 125, while the nominal and
            // internal-target properties use 30 and 70.
            m_prop_137 = Device.CreateProperty("ElectronicsTemp", Resources.hidElectronicsTemp, CreateTemperatureType(-55.0, 125.0, temperatureUnit));
            m_prop_137.AuditLevel = unchecked((AuditLevel)(-48));

            ITypeDouble electronicsNominalType = CreateTemperatureType(30.0, 70.0, temperatureUnit);
            // The "Auto" name maps to 0.0, so a user can choose that value by name rather than by
            // number.
            electronicsNominalType.AddNamedValue("Auto", 0.0);
            m_prop_137S = Device.CreateProperty("ElectronicsTemp_Nominal", Resources.hidElectronicsTemp_Nominal, electronicsNominalType);
            m_prop_137S.AuditLevel = unchecked((AuditLevel)(-64));
            m_prop_137S.OnSetProperty += On_137S;

            // Unlike the nominal properties, the internal targets get no "Auto" name and no set
            // handler.
            m_prop_77 = Device.CreateProperty("ElectronicsTemp_InternalTarget", Resources.hidElectronicsTemp_InternalTarget, CreateTemperatureType(30.0, 70.0, temperatureUnit));
            m_prop_77.AuditLevel = unchecked((AuditLevel)(-64));

            m_prop_138 = Device.CreateProperty("OpticsTemp", Resources.hidOpticsTemp, CreateTemperatureType(-55.0, 125.0, temperatureUnit));
            m_prop_138.AuditLevel = unchecked((AuditLevel)(-48));

            m_prop_139 = Device.CreateProperty("LamphouseTemp", Resources.hidLamphouseTemp, CreateTemperatureType(-55.0, 125.0, temperatureUnit));
            m_prop_139.AuditLevel = unchecked((AuditLevel)(-48));

            ITypeDouble lamphouseNominalType = CreateTemperatureType(30.0, 70.0, temperatureUnit);
            lamphouseNominalType.AddNamedValue("Auto", 0.0);
            m_prop_139S = Device.CreateProperty("LamphouseTemp_Nominal", Resources.hidLamphouseTemp_Nominal, lamphouseNominalType);
            m_prop_139S.AuditLevel = unchecked((AuditLevel)(-64));
            m_prop_139S.OnSetProperty += On_139S;

            m_prop_73 = Device.CreateProperty("LamphouseTemp_InternalTarget", Resources.hidLamphouseTemp_InternalTarget, CreateTemperatureType(30.0, 70.0, temperatureUnit));
            m_prop_73.AuditLevel = unchecked((AuditLevel)(-64));

            m_prop_140 = Device.CreateProperty("FlowcellTemp", Resources.hidFlowcellTemp, CreateTemperatureType(-55.0, 125.0, temperatureUnit));
            m_prop_140.AuditLevel = unchecked((AuditLevel)(-64));

            m_prop_142 = Device.CreateProperty("AmbientTemp", Resources.hidAmbientTemp, CreateTemperatureType(-55.0, 125.0, temperatureUnit));
            m_prop_142.AuditLevel = unchecked((AuditLevel)(-48));
        }

        private ITypeInt CreateAnalogModeType()
        {
            // The bounds 0 and 12 match the thirteen entries of AnalogModeNames, so they must be
            // changed whenever the table's length changes.
            ITypeInt modeType = DDK.CreateInt(0, 12);
            for (int index = 0; index < AnalogModeNames.Length; index++)
            {
                modeType.AddNamedValue(AnalogModeNames[index], index);
            }
            return modeType;
        }

        private ITypeInt CreateAnalogRangeType()
        {
            // The bounds 0 and 5 cover the six indices of AnalogRangeNames and must change along
            // with that table.
            ITypeInt rangeType = DDK.CreateInt(0, 5);
            for (int index = 0; index < AnalogRangeNames.Length; index++)
            {
                rangeType.AddNamedValue(AnalogRangeNames[index], index);
            }
            return rangeType;
        }

        private ITypeDouble CreateTemperatureType(double minimum, double maximum, string unit)
        {
            // Every temperature property is built here, so they differ only in their bounds and
            // unit, and all share the same third argument.
            ITypeDouble temperatureType = DDK.CreateDouble(minimum, maximum, 1);
            temperatureType.Unit = unit;
            return temperatureType;
        }
    }
}
