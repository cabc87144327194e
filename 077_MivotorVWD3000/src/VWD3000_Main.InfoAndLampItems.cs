/*
 * Registers the detector's information symbols and its two lamp symbol groups with the device, and
 * stores each created property in a field of this partial class so other parts can update or react
 * to it. Every item follows the same pattern: DDK builds a typed value (a bounded int, optionally
 * with named values; a bounded double with a decimal count and a unit name; or a string with a
 * length limit), Device creates the property from a symbol name and a resource help text, and an
 * audit level is then set on most of them. The VIS and UV lamp items, plus the two operating-hours
 * items, are always created but hidden from the symbol table when Driver.Cfg reports that lamp as
 * not configured. Write handlers are attached only to the two lamp switches and the two
 * auto-activate properties. Device, DDK and Driver.Cfg must already be usable before any of these
 * methods runs.
 */
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.VWD3000
{
    internal partial class VWD3000_Main
    {
        /// <summary>
        /// Creates the general status, version, serial-number, flow-cell, optics, error, motor,
        /// calibration, sensor and clock items, and assigns each one to its own field; no write
        /// handler is attached to any of them here.
        /// </summary>
        internal void CreateInfoItems()
        {
            // One helper instance supplies the unit-name strings for every unit used below, so
            // each unit is written identically on every property.
            var unitConversion = new CmHelpers.UnitConversion();
            // Ready is a two-value int whose named values map 0 to NotReady and 1 to Ready, so
            // clients see a name instead of a bare number.
            var tint = DDK.CreateInt(0, 1);
            tint.AddNamedValue("NotReady", 0);
            tint.AddNamedValue("Ready", 1);
            // Ready is created as a standard property through its StandardPropertyID rather than
            // as a custom name, unlike most items in this method.
            m_prop_ready = Device.CreateStandardProperty(StandardPropertyID.Ready, tint);
            // Each string property gets a new string type whose argument is the length limit; the
            // three version strings share the same limit.
            var tString = DDK.CreateString(9);
            m_prop_1 = Device.CreateProperty("FirmwareVersion", Mivotor.VWD3000.Properties.Resources.hidFirmwareVersion, tString);
            // Traceable is the audit level given to most identification and status values here;
            // Exclusive and Metrological are used only where set explicitly.
            m_prop_1.AuditLevel = AuditLevel.Traceable;
            var tString2 = DDK.CreateString(9);
            m_prop_2 = Device.CreateProperty("BootLoaderVersion", Mivotor.VWD3000.Properties.Resources.hidBootLoaderVersion, tString2);
            m_prop_2.AuditLevel = AuditLevel.Traceable;
            var tString3 = DDK.CreateString(9);
            m_prop_3 = Device.CreateProperty("FPGAVersion", Mivotor.VWD3000.Properties.Resources.hidFPGAVersion, tString3);
            m_prop_3.AuditLevel = AuditLevel.Traceable;
            var tString4 = DDK.CreateString(17);
            // The device serial number is the second standard property here and the only item in
            // this method with the Metrological audit level.
            m_prop_7 = Device.CreateStandardProperty(StandardPropertyID.SerialNumber, tString4);
            m_prop_7.AuditLevel = AuditLevel.Metrological;
            var tString5 = DDK.CreateString(17);
            m_prop_MfgSN = Device.CreateProperty("MfgSN", Mivotor.VWD3000.Properties.Resources.hidMfgSN, tString5);
            // MfgSN gets the Exclusive audit level, while the mainboard and flow-cell identifiers
            // that follow are Traceable.
            m_prop_MfgSN.AuditLevel = AuditLevel.Exclusive;
            var tString6 = DDK.CreateString(17);
            m_prop_7M = Device.CreateProperty("SerialNo_Mainboard", Mivotor.VWD3000.Properties.Resources.hidSerialNo_Mainboard, tString6);
            m_prop_7M.AuditLevel = AuditLevel.Traceable;
            var tString7 = DDK.CreateString(13);
            m_prop_7F = Device.CreateProperty("SerialNo_Flowcell", Mivotor.VWD3000.Properties.Resources.hidSerialNo_Flowcell, tString7);
            m_prop_7F.AuditLevel = AuditLevel.Traceable;
            var tString8 = DDK.CreateString(13);
            m_prop_7PN = Device.CreateProperty("ProductNumber_Flowcell", Mivotor.VWD3000.Properties.Resources.hidProductNumber_Flowcell, tString8);
            m_prop_7PN.AuditLevel = AuditLevel.Traceable;
            var tString9 = DDK.CreateString(26);
            m_prop_7FT = Device.CreateProperty("Type_Flowcell", Mivotor.VWD3000.Properties.Resources.hidType_Flowcell, tString9);
            m_prop_7FT.AuditLevel = AuditLevel.Traceable;
            // The two transmission values are ints from 0 to 100, each with the unit name from
            // PhysUnitEnum.p.
            var tint2 = DDK.CreateInt(0, 100);
            tint2.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.p);
            m_propFlowCellUv = Device.CreateProperty("UvTransmission_Flowcell", Mivotor.VWD3000.Properties.Resources.hidUvTransmission_Flowcell, tint2);
            m_propFlowCellUv.AuditLevel = AuditLevel.Traceable;
            var tint3 = DDK.CreateInt(0, 100);
            tint3.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.p);
            m_propFlowCellVis = Device.CreateProperty("VisTransmission_Flowcell", Mivotor.VWD3000.Properties.Resources.hidVisTransmission_Flowcell, tint3);
            m_propFlowCellVis.AuditLevel = AuditLevel.Traceable;
            var tString10 = DDK.CreateString(9);
            m_prop_7WM = Device.CreateProperty("WettedMaterial_Flowcell", Mivotor.VWD3000.Properties.Resources.hidWettedMaterial_Flowcell, tString10);
            m_prop_7WM.AuditLevel = AuditLevel.Traceable;
            // The operating-hours doubles range from 0 to 1,000,000 with 0 decimal places, so only
            // whole numbers are shown, and they use the unit name from PhysUnitEnum.s.
            var tdouble = DDK.CreateDouble(0.0, 1000000.0, 0);
            tdouble.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.s);
            m_prop_Optics_OHVIS = Device.CreateProperty("OperatingHours_OpticsVis", Mivotor.VWD3000.Properties.Resources.hidOperatingHours_OpticsVis, tdouble);
            m_prop_Optics_OHVIS.AuditLevel = AuditLevel.Exclusive;
            // The VIS operating-hours item stays in the symbol table only when the VIS lamp is
            // configured; the property is still created when it is not.
            m_prop_Optics_OHVIS.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();
            var tdouble2 = DDK.CreateDouble(0.0, 1000000.0, 0);
            tdouble2.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.s);
            m_prop_Optics_OHUV = Device.CreateProperty("OperatingHours_OpticsUv", Mivotor.VWD3000.Properties.Resources.hidOperatingHours_OpticsUv, tdouble2);
            m_prop_Optics_OHUV.AuditLevel = AuditLevel.Exclusive;
            // Same visibility rule as the VIS counter, but driven by the UV lamp configuration
            // check.
            m_prop_Optics_OHUV.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();
            // The optics hardware revision allows 0 to 255, a wider range than the 0 to 63 used
            // for the main hardware revision below.
            var tint4 = DDK.CreateInt(0, 255);
            m_prop_Optics_HR = Device.CreateProperty("HardwareRevision_Optics", Mivotor.VWD3000.Properties.Resources.hidHardwareRevision_Optics, tint4);
            m_prop_Optics_HR.AuditLevel = AuditLevel.Traceable;
            var tString11 = DDK.CreateString(17);
            m_prop_Optics_SN = Device.CreateProperty("SerialNo_Optics", Mivotor.VWD3000.Properties.Resources.hidSerialNo_Optics, tString11);
            m_prop_Optics_SN.AuditLevel = AuditLevel.Traceable;
            var tint5 = DDK.CreateInt(0, 63);
            m_prop_9 = Device.CreateProperty("HardwareRevision", Mivotor.VWD3000.Properties.Resources.hidHardwareRevision, tint5);
            m_prop_9.AuditLevel = AuditLevel.Traceable;
            // The last error text allows up to 256 characters, the largest string limit in this
            // file, and is paired with a 0 to 255 error code.
            var tString12 = DDK.CreateString(256);
            m_prop_LastErrorText = Device.CreateProperty("LastErrorText", Mivotor.VWD3000.Properties.Resources.hidLastErrorText, tString12);
            m_prop_LastErrorText.AuditLevel = AuditLevel.Exclusive;
            var tint6 = DDK.CreateInt(0, 255);
            m_prop_LastErrorCode = Device.CreateProperty("LastErrorCode", Mivotor.VWD3000.Properties.Resources.hidLastErrorCode, tint6);
            m_prop_LastErrorCode.AuditLevel = AuditLevel.Exclusive;
            // The filter motor and grating motor states each use a two-value int with 0 named
            // Initializing and 1 named Initialized.
            var tint7 = DDK.CreateInt(0, 1);
            tint7.AddNamedValue("Initializing", 0);
            tint7.AddNamedValue("Initialized", 1);
            m_prop_33 = Device.CreateProperty("FilterMotor", Mivotor.VWD3000.Properties.Resources.hidFilterMotor, tint7);
            m_prop_33.AuditLevel = AuditLevel.Exclusive;
            var tint8 = DDK.CreateInt(0, 1);
            tint8.AddNamedValue("Initializing", 0);
            tint8.AddNamedValue("Initialized", 1);
            m_prop_36 = Device.CreateProperty("GratingMotor", Mivotor.VWD3000.Properties.Resources.hidGratingMotor, tint8);
            m_prop_36.AuditLevel = AuditLevel.Exclusive;
            // Calibration status spans -2 to 2 and every integer in that range has a name, from
            // Unknown at -2 to Error at 2, so any in-range value displays as a name.
            var tint9 = DDK.CreateInt(-2, 2);
            tint9.AddNamedValue("Unknown", -2);
            tint9.AddNamedValue("Initialized", -1);
            tint9.AddNamedValue("Running", 0);
            tint9.AddNamedValue("Calibrated", 1);
            tint9.AddNamedValue("Error", 2);
            m_prop_WvlCalibStatus = Device.CreateProperty("WvlCalibStatus", Mivotor.VWD3000.Properties.Resources.hidWvlCalibStatus, tint9);
            m_prop_WvlCalibStatus.AuditLevel = AuditLevel.Traceable;
            // FilterCalibration reuses the same five named states as WvlCalibStatus but is given
            // the Exclusive audit level instead of Traceable.
            var tint10 = DDK.CreateInt(-2, 2);
            tint10.AddNamedValue("Unknown", -2);
            tint10.AddNamedValue("Initialized", -1);
            tint10.AddNamedValue("Running", 0);
            tint10.AddNamedValue("Calibrated", 1);
            tint10.AddNamedValue("Error", 2);
            m_prop_FilterCalibration = Device.CreateProperty("FilterCalibration", Mivotor.VWD3000.Properties.Resources.hidFilterCalibration, tint10);
            m_prop_FilterCalibration.AuditLevel = AuditLevel.Exclusive;
            // The grating position is a double from 190.0 to 900.0 with 1 decimal place and the
            // unit name from PhysUnitEnum.nm.
            var tdouble3 = DDK.CreateDouble(190.0, 900.0, 1);
            tdouble3.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.nm);
            m_prop_61 = Device.CreateProperty("GratingPosition", Mivotor.VWD3000.Properties.Resources.hidGratingPosition, tdouble3);
            m_prop_61.AuditLevel = AuditLevel.Exclusive;
            var tint11 = DDK.CreateInt(0, 1);
            tint11.AddNamedValue("NoLeak", 0);
            tint11.AddNamedValue("Leak", 1);
            // Leak and Door get named two-state values but no audit level is set on either of them
            // here.
            m_prop_Leak = Device.CreateProperty("Leak", Mivotor.VWD3000.Properties.Resources.hidLeak, tint11);
            var tint12 = DDK.CreateInt(0, 1);
            tint12.AddNamedValue("Closed", 0);
            tint12.AddNamedValue("Open", 1);
            m_prop_Door = Device.CreateProperty("Door", Mivotor.VWD3000.Properties.Resources.hidDoor, tint12);
            var tint13 = DDK.CreateInt(0, 1);
            tint13.AddNamedValue("Present", 0);
            tint13.AddNamedValue("Removed", 1);
            // The lamp cover state is created and audited but always excluded from the symbol
            // table, regardless of configuration.
            m_prop_LCov = Device.CreateProperty("LampCover", Mivotor.VWD3000.Properties.Resources.hidLampCover, tint13);
            m_prop_LCov.AuditLevel = AuditLevel.Traceable;
            m_prop_LCov.ExcludeFromSymbolTable = true;
            var tint14 = DDK.CreateInt(0, 0);
            tint14.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.ms);
            // SystemRTC carries the unit name from PhysUnitEnum.ms and the Exclusive audit level.
            m_prop_173 = Device.CreateProperty("SystemRTC", Mivotor.VWD3000.Properties.Resources.hidSystemRTC, tint14);
            m_prop_173.AuditLevel = AuditLevel.Exclusive;
        }
        /// <summary>
        /// Creates the VIS lamp items and assigns them to the m_prop_VIS fields; every item is
        /// hidden from the symbol table unless Driver.Cfg.IsVISLampConfigured returns true.
        /// </summary>
        internal void CreateVisLampItems()
        {
            // The helper supplies the Celsius unit name used by both temperature items below.
            var unitConversion = new CmHelpers.UnitConversion();
            var tint = DDK.CreateInt(0, 255);
            m_prop_VIS_Operation = Device.CreateProperty("VisLamp_Operation", Mivotor.VWD3000.Properties.Resources.hidVisLamp_Operation, tint);
            m_prop_VIS_Operation.AuditLevel = AuditLevel.Exclusive;
            m_prop_VIS_Operation.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();
            // Maximum and current lamp temperature are doubles from 0.0 to 255.0 with 1 decimal
            // place.
            var tdouble = DDK.CreateDouble(0.0, 255.0, 1);
            tdouble.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Celsius);
            m_prop_VIS_MaxTemp = Device.CreateProperty("VisLamp_MaxTemp", Mivotor.VWD3000.Properties.Resources.hidVisLamp_MaxTemp, tdouble);
            m_prop_VIS_MaxTemp.AuditLevel = AuditLevel.Exclusive;
            m_prop_VIS_MaxTemp.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();
            var tdouble2 = DDK.CreateDouble(0.0, 255.0, 1);
            tdouble2.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Celsius);
            m_prop_VIS_Temperature = Device.CreateProperty("VisLamp_Temperature", Mivotor.VWD3000.Properties.Resources.hidVisLamp_Temperature, tdouble2);
            m_prop_VIS_Temperature.AuditLevel = AuditLevel.Exclusive;
            m_prop_VIS_Temperature.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();
            // The total error count allows 0 to 65535.
            var tint2 = DDK.CreateInt(0, 65535);
            m_prop_VIS_TotalError = Device.CreateProperty("VisLamp_TotalError", Mivotor.VWD3000.Properties.Resources.hidVisLamp_TotalError, tint2);
            m_prop_VIS_TotalError.AuditLevel = AuditLevel.Exclusive;
            m_prop_VIS_TotalError.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();
            // The first usage time is kept as a string rather than a numeric or date type.
            var tString = DDK.CreateString(17);
            m_prop_VIS_PrepTime = Device.CreateProperty("VisLamp_FirstUsageTime", Mivotor.VWD3000.Properties.Resources.hidVisLamp_FirstUsageTime, tString);
            m_prop_VIS_PrepTime.AuditLevel = AuditLevel.Exclusive;
            m_prop_VIS_PrepTime.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();
            // The manufacturer string has a limit of 33, larger than the 17 used for the other
            // lamp strings.
            var tString2 = DDK.CreateString(33);
            m_prop_VIS_Manufacturer = Device.CreateProperty("VisLamp_Manufacturer", Mivotor.VWD3000.Properties.Resources.hidVisLamp_Manufacturer, tString2);
            m_prop_VIS_Manufacturer.AuditLevel = AuditLevel.Exclusive;
            m_prop_VIS_Manufacturer.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();
            var tString3 = DDK.CreateString(17);
            m_prop_VIS_SN = Device.CreateProperty("VisLamp_SerialNo", Mivotor.VWD3000.Properties.Resources.hidVisLamp_SerialNo, tString3);
            // The lamp serial and product numbers are Traceable, whereas the other lamp details
            // above are Exclusive.
            m_prop_VIS_SN.AuditLevel = AuditLevel.Traceable;
            m_prop_VIS_SN.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();
            var tString4 = DDK.CreateString(17);
            m_prop_VIS_PN = Device.CreateProperty("VisLamp_ProductNumber", Mivotor.VWD3000.Properties.Resources.hidVisLamp_ProductNumber, tString4);
            m_prop_VIS_PN.AuditLevel = AuditLevel.Traceable;
            m_prop_VIS_PN.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();
            // The lamp switch names four states: Error as -2, Ignition as -1, Off as 0 and On as
            // 1.
            var tint3 = DDK.CreateInt(0, 1);
            tint3.AddNamedValue("Error", -2);
            tint3.AddNamedValue("Ignition", -1);
            tint3.AddNamedValue("Off", 0);
            tint3.AddNamedValue("On", 1);
            m_prop_VISLamp = Device.CreateProperty("Visible_Lamp", Mivotor.VWD3000.Properties.Resources.hidVisible_Lamp, tint3);
            // Writes to the VIS lamp switch are routed to On_27, which is where any lamp command
            // has to be handled.
            m_prop_VISLamp.OnSetProperty += On_27;
            // ImmediateNotReady is turned on only for the two lamp switches in this file, so their
            // writes have a ready-state effect that the other items do not.
            m_prop_VISLamp.ImmediateNotReady = true;
            m_prop_VISLamp.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();
            var tint4 = DDK.CreateInt(0, 1);
            tint4.AddNamedValue("Off", 0);
            tint4.AddNamedValue("On", 1);
            // The auto-activate setting is a plain Off/On int handled by On_VISAutoOn and, like
            // the serial number, uses the Metrological audit level.
            m_prop_VISAutoOn = Device.CreateProperty("AutoactivateVisible_Lamp", Mivotor.VWD3000.Properties.Resources.hidAutoactivateVisible_Lamp, tint4);
            m_prop_VISAutoOn.AuditLevel = AuditLevel.Metrological;
            m_prop_VISAutoOn.OnSetProperty += On_VISAutoOn;
            m_prop_VISAutoOn.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();
        }
        /// <summary>
        /// Creates the UV lamp items with the same types, limits, audit levels and units as the VIS
        /// method, but stores them in the m_prop_UV fields and hides each one unless
        /// Driver.Cfg.IsUVLampConfigured returns true.
        /// </summary>
        internal void CreateUvLampItems()
        {
            var unitConversion = new CmHelpers.UnitConversion();
            var tint = DDK.CreateInt(0, 255);
            m_prop_UV_Operation = Device.CreateProperty("UvLamp_Operation", Mivotor.VWD3000.Properties.Resources.hidUvLamp_Operation, tint);
            m_prop_UV_Operation.AuditLevel = AuditLevel.Exclusive;
            m_prop_UV_Operation.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();
            var tdouble = DDK.CreateDouble(0.0, 255.0, 1);
            tdouble.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Celsius);
            m_prop_UV_MaxTemp = Device.CreateProperty("UvLamp_MaxTemp", Mivotor.VWD3000.Properties.Resources.hidUvLamp_MaxTemp, tdouble);
            m_prop_UV_MaxTemp.AuditLevel = AuditLevel.Exclusive;
            m_prop_UV_MaxTemp.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();
            var tdouble2 = DDK.CreateDouble(0.0, 255.0, 1);
            tdouble2.Unit = unitConversion.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.Celsius);
            m_prop_UV_Temperature = Device.CreateProperty("UvLamp_Temperature", Mivotor.VWD3000.Properties.Resources.hidUvLamp_Temperature, tdouble2);
            m_prop_UV_Temperature.AuditLevel = AuditLevel.Exclusive;
            m_prop_UV_Temperature.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();
            var tint2 = DDK.CreateInt(0, 65535);
            m_prop_UV_TotalError = Device.CreateProperty("UvLamp_TotalError", Mivotor.VWD3000.Properties.Resources.hidUvLamp_TotalError, tint2);
            m_prop_UV_TotalError.AuditLevel = AuditLevel.Exclusive;
            m_prop_UV_TotalError.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();
            var tString = DDK.CreateString(17);
            m_prop_UV_PrepTime = Device.CreateProperty("UvLamp_FirstUsageTime", Mivotor.VWD3000.Properties.Resources.hidUvLamp_FirstUsageTime, tString);
            m_prop_UV_PrepTime.AuditLevel = AuditLevel.Exclusive;
            m_prop_UV_PrepTime.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();
            // As on the VIS side, the manufacturer limit of 33 is larger than the 17 used for the
            // other UV lamp strings.
            var tString2 = DDK.CreateString(33);
            m_prop_UV_Manufacturer = Device.CreateProperty("UvLamp_Manufacturer", Mivotor.VWD3000.Properties.Resources.hidUvLamp_Manufacturer, tString2);
            m_prop_UV_Manufacturer.AuditLevel = AuditLevel.Exclusive;
            m_prop_UV_Manufacturer.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();
            var tString3 = DDK.CreateString(17);
            m_prop_UV_SN = Device.CreateProperty("UvLamp_SerialNo", Mivotor.VWD3000.Properties.Resources.hidUvLamp_SerialNo, tString3);
            m_prop_UV_SN.AuditLevel = AuditLevel.Traceable;
            m_prop_UV_SN.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();
            var tString4 = DDK.CreateString(17);
            m_prop_UV_PN = Device.CreateProperty("UvLamp_ProductNumber", Mivotor.VWD3000.Properties.Resources.hidUvLamp_ProductNumber, tString4);
            m_prop_UV_PN.AuditLevel = AuditLevel.Traceable;
            m_prop_UV_PN.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();
            // The UV switch uses the same four named states as the VIS switch, so both lamps
            // report states in the same terms.
            var tint3 = DDK.CreateInt(0, 1);
            tint3.AddNamedValue("Error", -2);
            tint3.AddNamedValue("Ignition", -1);
            tint3.AddNamedValue("Off", 0);
            tint3.AddNamedValue("On", 1);
            m_prop_UVLamp = Device.CreateProperty("UV_Lamp", Mivotor.VWD3000.Properties.Resources.hidUV_Lamp, tint3);
            // Writes to the UV lamp switch go to On_26, the UV counterpart of On_27.
            m_prop_UVLamp.OnSetProperty += On_26;
            // This is the second of the two lamp switches that have ImmediateNotReady turned on.
            m_prop_UVLamp.ImmediateNotReady = true;
            m_prop_UVLamp.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();
            var tint4 = DDK.CreateInt(0, 1);
            tint4.AddNamedValue("Off", 0);
            tint4.AddNamedValue("On", 1);
            // The UV auto-activate setting mirrors the VIS one, with the Metrological audit level
            // and handler On_UVAutoOn.
            m_prop_UVAutoOn = Device.CreateProperty("AutoactivateUV_Lamp", Mivotor.VWD3000.Properties.Resources.hidAutoactivateUV_Lamp, tint4);
            m_prop_UVAutoOn.AuditLevel = AuditLevel.Metrological;
            m_prop_UVAutoOn.OnSetProperty += On_UVAutoOn;
            m_prop_UVAutoOn.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();
        }
    }
}
