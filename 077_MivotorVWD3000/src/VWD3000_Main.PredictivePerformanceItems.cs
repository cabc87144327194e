/*
 * Publishes the detector's predictive performance symbols on Device: operating, standby and
 * power-on time; Service and Qualification structs with their done commands; UV and VIS lamp
 * dates, times, ignitions and intensities; optics and cell exposure times; and filter and grating
 * counters. Each symbol follows the same steps: create a DDK value type with range, digits, unit
 * and named values, create the property or struct member from it, then set its audit level,
 * symbol-table visibility and handlers. Writable limits and intervals first pass a shared
 * preflight handler (OnPreflight_ChangePerformanceLimit or
 * OnPreflight_ChangeQualificationInterval), then their own On_ handler. Lamp symbols are hidden
 * when Driver.Cfg reports that lamp unconfigured, and done commands, service and qualification
 * structs and limit members are hidden when Driver.Is670OrLess is true. The created symbols are
 * kept in the class's m_ fields, which hold them only once this method has run.
 */
using CmHelpers;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;
using Mivotor.VWD3000.Properties;

#pragma warning disable 1591

namespace Mivotor.VWD3000
{
internal partial class VWD3000_Main
{
/// <summary>This method is used to publish the predictive performance properties, structs and 
/// commands. The lamp related items are hidden from the symbol table when the corresponding lamp 
/// is not configured.</summary>
internal void CreatePredictivePerformanceItems()
{
// Unit names are fetched once and reused for every type below, so all hour, day, step, volt and
// percent units come from the same five strings.
CmHelpers.UnitConversion physUnits = new CmHelpers.UnitConversion();
var vUnitHour = physUnits.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.HOUR);
var vUnitDay = physUnits.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.DAY);
var vUnitSteps = physUnits.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.STEP);
var vUnitVolt = physUnits.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.VOLT);
var vUnitPercent = physUnits.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.PERCENT);

// --- Predictive performance ---

var vType_OperatingHours = DDK.CreateDouble(0.0, 1000000.0, 0);
// Whole hours from 0 to 1000000: the third CreateDouble argument is the number of digits, 0 here,
// against 2 for PowerOnTime below.
vType_OperatingHours.Unit = vUnitHour;
m_prop_OperatingHours = Device.CreateProperty("OperatingHours", Resources.hidOperatingHours,
                               vType_OperatingHours);
// AuditLevel is set on every symbol in this method; SystemPrivilege is the level for most, and
// SystemAccess is used only for the voltage, exposure, microstep and absolute intensity values.
m_prop_OperatingHours.AuditLevel = AuditLevel.SystemPrivilege;

// The as-cast gives null if the property does not implement IAttributeDefinition, and the AddSmall
// call on the next line would then throw, so every symbol that gets an attribute must come from a
// DDK object implementing that interface.
IAttributeDefinition vAttributes = m_prop_OperatingHours as IAttributeDefinition;
// Attribute 306 is set to 3 here and for StandbyHours, 4 for PowerOnTime, 2 for both interval
// properties and 0 for the warning and grace periods; the values are passed on unchanged.
vAttributes.AddSmall(306, '\u0003');

var vType_StandbyHours = DDK.CreateDouble(0.0, 1000000.0, 0);
vType_StandbyHours.Unit = vUnitHour;
m_prop_StandbyHours = Device.CreateProperty("StandbyHours", Resources.hidStandbyHours,
                               vType_StandbyHours);
m_prop_StandbyHours.AuditLevel = AuditLevel.SystemPrivilege;

// The single vAttributes variable is reassigned for each symbol that receives an attribute, so
// each cast must follow the creation of its own property.
vAttributes = m_prop_StandbyHours as IAttributeDefinition;
vAttributes.AddSmall(306, '\u0003');

// Unlike the two counters above, power-on time keeps 2 digits, so fractions of an hour are shown.
var vType_PowerOnTime = DDK.CreateDouble(0.0, 1000000.0, 2);
vType_PowerOnTime.Unit = vUnitHour;
m_prop_PowerOnTime = Device.CreateProperty("PowerOnTime", Resources.hidPowerOnTime, 
                               vType_PowerOnTime);
m_prop_PowerOnTime.AuditLevel = AuditLevel.SystemPrivilege;

vAttributes = m_prop_PowerOnTime as IAttributeDefinition;
vAttributes.AddSmall(306, '\u0004');


// --- Instrument service ---

m_cmd_ServiceDone = Device.CreateCommand("ServiceDone", Resources.hidServiceDone);
// The done command stays created in all cases; the flag only removes it from the symbol table when
// Driver.Is670OrLess is true.
m_cmd_ServiceDone.ExcludeFromSymbolTable = Driver.Is670OrLess;
m_cmd_ServiceDone.AuditLevel = AuditLevel.SystemPrivilege;
// Separate preflight and execution handlers are attached, so a check before running and the action
// when the command runs can behave differently.
m_cmd_ServiceDone.OnCommand += On_ServiceDone;
m_cmd_ServiceDone.OnPreflightCommand += OnPreflight_ServiceDone;

// The Service struct groups the LastDate, Interval and WarningPeriod standard properties created
// below; it is hidden under the same condition as ServiceDone.
IStruct vStruct_Service = Device.CreateStruct("Service", Resources.info_service);
vStruct_Service.ExcludeFromSymbolTable = Driver.Is670OrLess;
vStruct_Service.AuditLevel = AuditLevel.SystemPrivilege;

// The last service date is held as text of up to 25 characters, not as a date type.
var vType_LastServiceDate = DDK.CreateString(25);
// Intervals run from 0 to 3650 days (ten years); 0 is also named "None", so a value of 0 is shown
// by that name.
var vType_ServiceInterval = DDK.CreateInt(0, 3650); // in days
vType_ServiceInterval.AddNamedValue("None", 0);
vType_ServiceInterval.Unit = vUnitDay;
var vType_ServiceWarningPeriod = DDK.CreateInt(0, 3650); // in days
vType_ServiceWarningPeriod.AddNamedValue("None", 0);
vType_ServiceWarningPeriod.Unit = vUnitDay;

// No set handler is attached to the date, so this method gives it no writable path; it only
// carries the attribute and audit level.
m_prop_LastServiceDate = vStruct_Service.CreateStandardProperty(StandardPropertyID.LastDate,
                           vType_LastServiceDate);
m_prop_LastServiceDate.AuditLevel = AuditLevel.SystemPrivilege;

vAttributes = m_prop_LastServiceDate as IAttributeDefinition;
// Attribute 305 is set to 1 on every date property in this method: both last-done dates and both
// lamp change dates.
vAttributes.AddSmall(305, '\u0001');

m_prop_ServiceInterval = vStruct_Service.CreateStandardProperty(StandardPropertyID.Interval,
                           vType_ServiceInterval);
m_prop_ServiceInterval.AuditLevel = AuditLevel.SystemPrivilege;
// A write to the interval first runs OnPreflight_ChangePerformanceLimit, the same preflight used
// by the warning period and all lamp and intensity limits, then On_ServiceInterval.
m_prop_ServiceInterval.OnSetProperty += On_ServiceInterval;
m_prop_ServiceInterval.OnPreflightSetProperty += OnPreflight_ChangePerformanceLimit;

vAttributes = m_prop_ServiceInterval as IAttributeDefinition;
vAttributes.AddSmall(306, '\u0002');

m_prop_ServiceWarningPeriod = vStruct_Service.CreateStandardProperty(StandardPropertyID.WarningPeriod,
                           vType_ServiceWarningPeriod);
m_prop_ServiceWarningPeriod.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_ServiceWarningPeriod.OnSetProperty += On_ServiceWarningPeriod;
m_prop_ServiceWarningPeriod.OnPreflightSetProperty += OnPreflight_ChangePerformanceLimit;

vAttributes = m_prop_ServiceWarningPeriod as IAttributeDefinition;
vAttributes.AddSmall(306, '\0');

// Reading the struct itself without naming a member returns the last service date.
vStruct_Service.DefaultGetProperty = m_prop_LastServiceDate;


// --- Instrument qualification ---

m_cmd_QualificationDone = Device.CreateCommand("QualificationDone",
                                                 Resources.hidQualificationDone);
// The qualification command follows the ServiceDone pattern: hidden under Driver.Is670OrLess, with
// its own preflight and execution handlers.
m_cmd_QualificationDone.ExcludeFromSymbolTable = Driver.Is670OrLess;
m_cmd_QualificationDone.AuditLevel = AuditLevel.SystemPrivilege;
m_cmd_QualificationDone.OnCommand += On_QualificationDone;
m_cmd_QualificationDone.OnPreflightCommand += OnPreflight_QualificationDone;

IStruct vStruct_Qualification = Device.CreateStruct("Qualification", Resources.info_qual);
vStruct_Qualification.ExcludeFromSymbolTable = Driver.Is670OrLess;
vStruct_Qualification.AuditLevel = AuditLevel.SystemPrivilege;

var vType_LastQualificationDate = DDK.CreateString(25);
// The operator name is limited to 31 characters; it is the only member here that Service has no
// counterpart for, along with the grace period.
var vType_LastQualificationOperator = DDK.CreateString(31);
var vType_QualificationInterval = DDK.CreateInt(0, 3650); // in days
vType_QualificationInterval.AddNamedValue("None", 0);
vType_QualificationInterval.Unit = vUnitDay;
// Warning and grace periods use the same 0 to 3650 day range with 0 named "None" as the interval.
var vType_QualificationWarningPeriod = DDK.CreateInt(0, 3650);
vType_QualificationWarningPeriod.AddNamedValue("None", 0);
vType_QualificationWarningPeriod.Unit = vUnitDay;
var vType_QualificationGracePeriod = DDK.CreateInt(0, 3650);
vType_QualificationGracePeriod.AddNamedValue("None", 0);
vType_QualificationGracePeriod.Unit = vUnitDay;

m_prop_LastQualificationDate = vStruct_Qualification.CreateStandardProperty(StandardPropertyID.LastDate,
                          vType_LastQualificationDate);
m_prop_LastQualificationDate.AuditLevel = AuditLevel.SystemPrivilege;

vAttributes = m_prop_LastQualificationDate as IAttributeDefinition;
vAttributes.AddSmall(305, '\u0001');

m_prop_LastQualificationOperator = vStruct_Qualification.CreateStandardProperty(
                                       StandardPropertyID.Operator, vType_LastQualificationOperator);
m_prop_LastQualificationOperator.AuditLevel = AuditLevel.SystemPrivilege;

m_prop_QualificationInterval = vStruct_Qualification.CreateStandardProperty(StandardPropertyID.Interval,
                           vType_QualificationInterval);
m_prop_QualificationInterval.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_QualificationInterval.OnSetProperty += On_QualificationInterval;
// All three qualification periods share OnPreflight_ChangeQualificationInterval instead of the
// performance-limit preflight used by the Service struct, so their checks can differ from those of
// the service settings.
m_prop_QualificationInterval.OnPreflightSetProperty += OnPreflight_ChangeQualificationInterval;

vAttributes = m_prop_QualificationInterval as IAttributeDefinition;
vAttributes.AddSmall(306, '\u0002');

m_prop_QualificationWarningPeriod = vStruct_Qualification.CreateStandardProperty(
                                   StandardPropertyID.WarningPeriod, vType_QualificationWarningPeriod);
m_prop_QualificationWarningPeriod.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_QualificationWarningPeriod.OnSetProperty += On_QualificationWarningPeriod;
m_prop_QualificationWarningPeriod.OnPreflightSetProperty += OnPreflight_ChangeQualificationInterval;

vAttributes = m_prop_QualificationWarningPeriod as IAttributeDefinition;
vAttributes.AddSmall(306, '\0');

m_prop_QualificationGracePeriod = vStruct_Qualification.CreateStandardProperty(
                           StandardPropertyID.GracePeriod, vType_QualificationGracePeriod);
m_prop_QualificationGracePeriod.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_QualificationGracePeriod.OnSetProperty += On_QualificationGracePeriod;
m_prop_QualificationGracePeriod.OnPreflightSetProperty += OnPreflight_ChangeQualificationInterval;

vAttributes = m_prop_QualificationGracePeriod as IAttributeDefinition;
vAttributes.AddSmall(306, '\0');

// Reading the Qualification struct directly returns the last qualification date.
vStruct_Qualification.DefaultGetProperty = m_prop_LastQualificationDate;


// --- UV Lamp ---

var vType_LastUVLampChangeDate = DDK.CreateString(25);
// The UV lamp block is visible only when Driver.Cfg.IsUVLampConfigured() returns true; the check
// is made once per symbol while this method runs.
m_prop_LastUVLampChangeDate = Device.CreateProperty("LastUVLampChangeDate",
                                Resources.hidLastUVLampChangeDate, vType_LastUVLampChangeDate);
m_prop_LastUVLampChangeDate.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_LastUVLampChangeDate.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();

vAttributes = m_prop_LastUVLampChangeDate as IAttributeDefinition;
vAttributes.AddSmall(305, '\u0001');

IStruct vStruct_UVLampOperationTime = Device.CreateStruct("UVLampOperationTime", 
                                                          Resources.info_uv_time);
vStruct_UVLampOperationTime.AuditLevel = AuditLevel.SystemPrivilege;
vStruct_UVLampOperationTime.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();

vAttributes = vStruct_UVLampOperationTime as IAttributeDefinition;
// Attribute 304 is set to 0 on both lamp operation-time structs and to 1 on both
// relative-intensity structs.
vAttributes.AddSmall(304, '\0');

// The running value keeps 2 digits, while the warning and limit use 0 digits and name 0 "Off".
var vType_UVLampOperationTime = DDK.CreateDouble(0, 1000000.0, 2);
vType_UVLampOperationTime.Unit = vUnitHour;
var vType_UVLampOperationTimeWarning = DDK.CreateDouble(0, 1000000.0, 0);
vType_UVLampOperationTimeWarning.AddNamedValue("Off",0);
vType_UVLampOperationTimeWarning.Unit = vUnitHour;
var vType_UVLampOperationTimeLimit = DDK.CreateDouble(0, 1000000.0, 0);
vType_UVLampOperationTimeLimit.AddNamedValue("Off",0);
vType_UVLampOperationTimeLimit.Unit = vUnitHour;

m_prop_UVLampOperationTime = vStruct_UVLampOperationTime.CreateStandardProperty(
                                  StandardPropertyID.Value, vType_UVLampOperationTime);
m_prop_UVLampOperationTime.AuditLevel = AuditLevel.SystemPrivilege;

m_prop_UVLampOperationTimeWarning = vStruct_UVLampOperationTime.CreateStandardProperty(
                                        StandardPropertyID.WarningLimit, vType_UVLampOperationTimeWarning);
// The warning and limit members carry their own Is670OrLess flag on top of the struct being hidden
// when the lamp is not configured.
m_prop_UVLampOperationTimeWarning.ExcludeFromSymbolTable = Driver.Is670OrLess;
m_prop_UVLampOperationTimeWarning.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_UVLampOperationTimeWarning.OnSetProperty += On_UVLampOperationTimeWarning;
m_prop_UVLampOperationTimeWarning.OnPreflightSetProperty += OnPreflight_ChangePerformanceLimit;

m_prop_UVLampOperationTimeLimit = vStruct_UVLampOperationTime.CreateStandardProperty(
                                        StandardPropertyID.Limit, vType_UVLampOperationTimeLimit);
m_prop_UVLampOperationTimeLimit.ExcludeFromSymbolTable = Driver.Is670OrLess;
m_prop_UVLampOperationTimeLimit.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_UVLampOperationTimeLimit.OnSetProperty += On_UVLampOperationTimeLimit;
m_prop_UVLampOperationTimeLimit.OnPreflightSetProperty += OnPreflight_ChangePerformanceLimit;

// Reading the UVLampOperationTime struct directly returns the running operation time, not a limit.
vStruct_UVLampOperationTime.DefaultGetProperty = m_prop_UVLampOperationTime;

// Both limits are preset to 0, the value named "Off", so they start switched off until a value is
// set; this runs after the handlers are attached.
m_prop_UVLampOperationTimeWarning.Update(0.0); // preset value
m_prop_UVLampOperationTimeLimit.Update(0.0);   // preset value

var vType_UVLampOnTime = DDK.CreateDouble(0, 1000000.0, 2);
vType_UVLampOnTime.Unit = vUnitHour;
m_prop_UVLampOnTime = Device.CreateProperty("UVLampOnTime", Resources.hidUVLampOnTime,
                                 vType_UVLampOnTime);
m_prop_UVLampOnTime.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_UVLampOnTime.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();

// Ignition and failure counts are plain integers from 0 to 1000000 with no unit.
var vType_UVLampIgnitions = DDK.CreateInt(0, 1000000); 
m_prop_UVLampIgnitions = Device.CreateProperty("UVLampIgnitions", 
                            Resources.hidUVLampIgnitions, vType_UVLampIgnitions);
m_prop_UVLampIgnitions.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_UVLampIgnitions.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();

// Current trials is limited to 1 through 3, one of only two ranges here with a nonzero lower
// bound.
var vType_UVLampIgnitionCurrentTrials = DDK.CreateInt(1, 3);
m_prop_UVLampIgnitionCurrentTrials = Device.CreateProperty("UVLampIgnitionCurrentTrials", 
                            Resources.hidUVLampIgnitionCurrentTrials, vType_UVLampIgnitionCurrentTrials);
m_prop_UVLampIgnitionCurrentTrials.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_UVLampIgnitionCurrentTrials.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();

var vType_UVLampIgnitionFailures = DDK.CreateInt(0, 1000000);
m_prop_UVLampIgnitionFailures = Device.CreateProperty("UVLampIgnitionFailures", 
                           Resources.hidUVLampIgnitionFailures, vType_UVLampIgnitionFailures);
m_prop_UVLampIgnitionFailures.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_UVLampIgnitionFailures.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();

// Voltage is an integer from 30 to 90 volts and, unlike the other UV lamp counters, uses
// SystemAccess.
var vType_UVLampVoltage = DDK.CreateInt(30, 90);
vType_UVLampVoltage.Unit = vUnitVolt;
m_prop_UVLampVoltage = Device.CreateProperty("UVLampVoltage", Resources.hidUVLampVoltage,
                                 vType_UVLampVoltage);
m_prop_UVLampVoltage.AuditLevel = AuditLevel.SystemAccess;
m_prop_UVLampVoltage.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();

// The previous lamp's operation time uses the same 0 to 1000000 hour range with 2 digits as the
// current one.
var vType_PreviousUVLampOperationTime = DDK.CreateDouble(0, 1000000.0, 2);
vType_PreviousUVLampOperationTime.Unit = vUnitHour;
m_prop_PreviousUVLampOperationTime = Device.CreateProperty("PreviousUVLampOperationTime",
                        Resources.hidPreviousUVLampOperationTime, vType_PreviousUVLampOperationTime);
m_prop_PreviousUVLampOperationTime.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_PreviousUVLampOperationTime.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();


// --- Vis Lamp ---

var vType_LastVISLampChangeDate = DDK.CreateString(25);
// The VIS lamp block mirrors the UV one with the same ranges and attributes, but has no
// ignition-current-trials or voltage property.
m_prop_LastVISLampChangeDate = Device.CreateProperty("LastVISLampChangeDate",
                                Resources.hidLastVISLampChangeDate, vType_LastVISLampChangeDate);
m_prop_LastVISLampChangeDate.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_LastVISLampChangeDate.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();

vAttributes = m_prop_LastVISLampChangeDate as IAttributeDefinition;
vAttributes.AddSmall(305, '\u0001');

IStruct vStruct_VISLampOperationTime = Device.CreateStruct("VISLampOperationTime",
                                                           Resources.info_vis_time);
vStruct_VISLampOperationTime.AuditLevel = AuditLevel.SystemPrivilege;
vStruct_VISLampOperationTime.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();

vAttributes = vStruct_VISLampOperationTime as IAttributeDefinition;
// Same attribute value as the UV operation-time struct.
vAttributes.AddSmall(304, '\0');

var vType_VISLampOperationTime = DDK.CreateDouble(0, 1000000.0, 2);
vType_VISLampOperationTime.Unit = vUnitHour;
// As for UV, the warning and limit use 0 digits and name 0 "Off".
var vType_VISLampOperationTimeWarning = DDK.CreateDouble(0, 1000000.0, 0);
vType_VISLampOperationTimeWarning.AddNamedValue("Off", 0);
vType_VISLampOperationTimeWarning.Unit = vUnitHour;
var vType_VISLampOperationTimeLimit = DDK.CreateDouble(0, 1000000.0, 0);
vType_VISLampOperationTimeLimit.AddNamedValue("Off", 0);
vType_VISLampOperationTimeLimit.Unit = vUnitHour;

m_prop_VISLampOperationTime = vStruct_VISLampOperationTime.CreateStandardProperty(
                                  StandardPropertyID.Value, vType_VISLampOperationTime);
m_prop_VISLampOperationTime.AuditLevel = AuditLevel.SystemPrivilege;

m_prop_VISLampOperationTimeWarning = vStruct_VISLampOperationTime.CreateStandardProperty(
                                       StandardPropertyID.WarningLimit, vType_VISLampOperationTimeWarning);
// These limit members are hidden when Driver.Is670OrLess is true, even if the VIS lamp is
// configured.
m_prop_VISLampOperationTimeWarning.ExcludeFromSymbolTable = Driver.Is670OrLess;
m_prop_VISLampOperationTimeWarning.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_VISLampOperationTimeWarning.OnSetProperty += On_VISLampOperationTimeWarning;
m_prop_VISLampOperationTimeWarning.OnPreflightSetProperty += OnPreflight_ChangePerformanceLimit;

m_prop_VISLampOperationTimeLimit = vStruct_VISLampOperationTime.CreateStandardProperty(
                                       StandardPropertyID.Limit, vType_VISLampOperationTimeLimit);
m_prop_VISLampOperationTimeLimit.ExcludeFromSymbolTable = Driver.Is670OrLess;
m_prop_VISLampOperationTimeLimit.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_VISLampOperationTimeLimit.OnSetProperty += On_VISLampOperationTimeLimit;
m_prop_VISLampOperationTimeLimit.OnPreflightSetProperty += OnPreflight_ChangePerformanceLimit;

// Reading the VISLampOperationTime struct directly returns the running operation time.
vStruct_VISLampOperationTime.DefaultGetProperty = m_prop_VISLampOperationTime;

// Presetting both limits to 0 ("Off") matches the UV lamp block.
m_prop_VISLampOperationTimeWarning.Update(0.0); // preset value
m_prop_VISLampOperationTimeLimit.Update(0.0);   // preset value

var vType_VISLampOnTime = DDK.CreateDouble(0, 1000000.0, 2);
vType_VISLampOnTime.Unit = vUnitHour;
m_prop_VISLampOnTime = Device.CreateProperty("VISLampOnTime", 
                                Resources.hidVISLampOnTime, vType_VISLampOnTime);
m_prop_VISLampOnTime.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_VISLampOnTime.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();

var vType_VISLampIgnitions = DDK.CreateInt(0, 1000000); 
m_prop_VISLampIgnitions = Device.CreateProperty("VISLampIgnitions", 
                            Resources.hidVISLampIgnitions, vType_VISLampIgnitions);
m_prop_VISLampIgnitions.AuditLevel = AuditLevel.SystemPrivilege;
// Only one VIS ignition counter and one failure counter are published; there is no trials property
// for this lamp.
m_prop_VISLampIgnitions.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();

var vType_VISLampIgnitionFailures = DDK.CreateInt(0, 1000000);
m_prop_VISLampIgnitionFailures = Device.CreateProperty("VISLampIgnitionFailures",
                           Resources.hidVISLampIgnitionFailures, vType_VISLampIgnitionFailures);
m_prop_VISLampIgnitionFailures.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_VISLampIgnitionFailures.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();

var vType_PreviousVISLampOperationTime = DDK.CreateDouble(0, 1000000.0, 2);
vType_PreviousVISLampOperationTime.Unit = vUnitHour;
m_prop_PreviousVISLampOperationTime = Device.CreateProperty("PreviousVISLampOperationTime",
                       Resources.hidPreviousVISLampOperationTime, vType_PreviousVISLampOperationTime);
m_prop_PreviousVISLampOperationTime.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_PreviousVISLampOperationTime.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();


// --- Lamp Exposure ---

var vType_OpticsUVExposureTime = DDK.CreateDouble(0, 1000000.0, 2);
vType_OpticsUVExposureTime.Unit = vUnitHour;
// Each of the four exposure times is hidden by its own lamp's configuration check: UV for the two
// UV entries and VIS for the two VIS entries.
m_prop_OpticsUVExposureTime = Device.CreateProperty("OpticsUVExposureTime", 
                               Resources.hidOpticsUVExposureTime, vType_OpticsUVExposureTime);
// Exposure times are SystemAccess, unlike the lamp time counters above, which are SystemPrivilege.
m_prop_OpticsUVExposureTime.AuditLevel = AuditLevel.SystemAccess;
m_prop_OpticsUVExposureTime.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();

var vType_OpticsVISExposureTime = DDK.CreateDouble(0, 1000000.0, 2);
vType_OpticsVISExposureTime.Unit = vUnitHour;
m_prop_OpticsVISExposureTime = Device.CreateProperty("OpticsVISExposureTime", 
                               Resources.hidOpticsVISExposureTime, vType_OpticsVISExposureTime);
m_prop_OpticsVISExposureTime.AuditLevel = AuditLevel.SystemAccess;
m_prop_OpticsVISExposureTime.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();

var vType_CellUVExposureTime = DDK.CreateDouble(0, 1000000.0, 2);
vType_CellUVExposureTime.Unit = vUnitHour;
m_prop_CellUVExposureTime = Device.CreateProperty("CellUVExposureTime", 
                               Resources.hidCellUVExposureTime, vType_CellUVExposureTime);
m_prop_CellUVExposureTime.AuditLevel = AuditLevel.SystemAccess;
m_prop_CellUVExposureTime.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();

var vType_CellVISExposureTime = DDK.CreateDouble(0, 1000000.0, 2);
vType_CellVISExposureTime.Unit = vUnitHour;
m_prop_CellVISExposureTime = Device.CreateProperty("CellVISExposureTime", 
                               Resources.hidCellVISExposureTime, vType_CellVISExposureTime);
m_prop_CellVISExposureTime.AuditLevel = AuditLevel.SystemAccess;
m_prop_CellVISExposureTime.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();


// --- Optics Movements ---

var vType_Optics_MSF = DDK.CreateDouble(0.0, 429496729500.0, 0); 
// The filter and grating counters have no visibility condition, so they are published whatever
// lamps are configured.
m_prop_Optics_MSF = Device.CreateProperty("FilterMicrosteps", 
                       Resources.hidFilterMicrosteps, vType_Optics_MSF);
// The microstep range goes beyond int.MaxValue, so a double with 0 digits is used to hold whole
// counts that large.
m_prop_Optics_MSF.AuditLevel = AuditLevel.SystemAccess;

var vType_Optics_PRF = DDK.CreateDouble(0.0, 10000000.0, 0);
// Movement counters go up to 10000000 and are SystemPrivilege, while the microstep counters are
// SystemAccess.
m_prop_Optics_PRF = Device.CreateProperty("FilterMovements",
                       Resources.hidFilterMovements, vType_Optics_PRF);
m_prop_Optics_PRF.AuditLevel = AuditLevel.SystemPrivilege;

var vType_Optics_MSG = DDK.CreateDouble(0.0, 429496729500.0, 0);
m_prop_Optics_MSG = Device.CreateProperty("GratingMicrosteps",
                       Resources.hidGratingMicrosteps, vType_Optics_MSG);
m_prop_Optics_MSG.AuditLevel = AuditLevel.SystemAccess;

var vType_Optics_PRG = DDK.CreateDouble(0.0, 10000000.0, 0);
m_prop_Optics_PRG = Device.CreateProperty("GratingMovements",
                       Resources.hidGratingMovements, vType_Optics_PRG);
m_prop_Optics_PRG.AuditLevel = AuditLevel.SystemPrivilege;


// --- UV Intensity ---

IStruct vStruct_UVRelIntensity = Device.CreateStruct("UVRelIntensity", 
                                                     Resources.info_uv_intensity);
// The relative intensity struct groups value, warning and limit, and is hidden when no UV lamp is
// configured.
vStruct_UVRelIntensity.AuditLevel = AuditLevel.SystemPrivilege;
vStruct_UVRelIntensity.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();

vAttributes = vStruct_UVRelIntensity as IAttributeDefinition;
vAttributes.AddSmall(304, '\u0001');

// The value runs from 0 to 100 percent with 2 digits; the named value "LampIsOff" is -1.0, outside
// that range, so it is not confused with any real percentage.
var vType_UVRelIntensity = DDK.CreateDouble(0, 100, 2);
vType_UVRelIntensity.Unit = vUnitPercent;
vType_UVRelIntensity.AddNamedValue("LampIsOff", -1.0);
// Warning and limit are integer percentages from 0 to 100 with 0 named "Off", while the measured
// value is a double.
var vType_UVRelIntensityWarning = DDK.CreateInt(0, 100);
vType_UVRelIntensityWarning.AddNamedValue("Off", 0);
vType_UVRelIntensityWarning.Unit = vUnitPercent;
var vType_UVRelIntensityLimit = DDK.CreateInt(0, 100);
vType_UVRelIntensityLimit.AddNamedValue("Off", 0);
vType_UVRelIntensityLimit.Unit = vUnitPercent;

m_prop_UVRelIntensity = vStruct_UVRelIntensity.CreateStandardProperty(StandardPropertyID.Value, 
                                 vType_UVRelIntensity);
m_prop_UVRelIntensity.AuditLevel = AuditLevel.SystemPrivilege;

m_prop_UVRelIntensityWarning = vStruct_UVRelIntensity.CreateStandardProperty(StandardPropertyID.WarningLimit, 
                                       vType_UVRelIntensityWarning);
// Warning and limit are hidden on Driver.Is670OrLess and pass through the performance-limit
// preflight before their own handlers.
m_prop_UVRelIntensityWarning.ExcludeFromSymbolTable = Driver.Is670OrLess;
m_prop_UVRelIntensityWarning.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_UVRelIntensityWarning.OnSetProperty += On_UVRelIntensityWarning;
m_prop_UVRelIntensityWarning.OnPreflightSetProperty += OnPreflight_ChangePerformanceLimit;

m_prop_UVRelIntensityLimit = vStruct_UVRelIntensity.CreateStandardProperty(StandardPropertyID.Limit, 
                                   vType_UVRelIntensityLimit);
m_prop_UVRelIntensityLimit.ExcludeFromSymbolTable = Driver.Is670OrLess;
m_prop_UVRelIntensityLimit.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_UVRelIntensityLimit.OnSetProperty += On_UVRelIntensityLimit;
m_prop_UVRelIntensityLimit.OnPreflightSetProperty += OnPreflight_ChangePerformanceLimit;

// Reading the struct directly returns the measured relative intensity.
vStruct_UVRelIntensity.DefaultGetProperty = m_prop_UVRelIntensity;

// Integer 0 is used for these presets because their types are integers; 0 is the value named
// "Off".
m_prop_UVRelIntensityWarning.Update(0); // preset value
m_prop_UVRelIntensityLimit.Update(0);   // preset value

// Absolute intensity is counted in steps with 0 digits, and -1.0 is named "LampIsOff" like the
// relative value.
var vType_UVLampIntensity = DDK.CreateDouble(0, 1048560000.0, 0);
vType_UVLampIntensity.AddNamedValue("LampIsOff", -1.0);
vType_UVLampIntensity.Unit = vUnitSteps;
m_prop_UVLampIntensity = Device.CreateProperty("UVLampIntensity", 
                               Resources.hidUVLampIntensity, vType_UVLampIntensity);
m_prop_UVLampIntensity.AuditLevel = AuditLevel.SystemAccess;
m_prop_UVLampIntensity.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();

// Factory and initial intensities are integers in steps up to int.MaxValue, unlike the double used
// for the live intensity.
var vType_UVFactoryLampIntensity = DDK.CreateInt(0, int.MaxValue);
vType_UVFactoryLampIntensity.Unit = vUnitSteps;
m_prop_UVFactoryLampIntensity = Device.CreateProperty("UVFactoryLampIntensity", 
                                  Resources.hidUVFactoryLampIntensity, vType_UVFactoryLampIntensity);
m_prop_UVFactoryLampIntensity.AuditLevel = AuditLevel.SystemAccess;
m_prop_UVFactoryLampIntensity.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();

var vType_UVInitialLampIntensity = DDK.CreateInt(0, int.MaxValue);
vType_UVInitialLampIntensity.Unit = vUnitSteps;
m_prop_UVInitialLampIntensity = Device.CreateProperty("UVInitialLampIntensity", 
                                  Resources.hidUVInitialLampIntensity, vType_UVInitialLampIntensity);
m_prop_UVInitialLampIntensity.AuditLevel = AuditLevel.SystemAccess; // SystemAccess because of potential "zeroing"
m_prop_UVInitialLampIntensity.ExcludeFromSymbolTable = !Driver.Cfg.IsUVLampConfigured();


// --- VIS Intensity ---

IStruct vStruct_VISRelIntensity = Device.CreateStruct("VISRelIntensity", 
                                                      Resources.info_vis_intensity);
// The VIS intensity block mirrors the UV one with the same types, named values, attributes and
// handlers, gated by the VIS lamp configuration.
vStruct_VISRelIntensity.AuditLevel = AuditLevel.SystemPrivilege;
vStruct_VISRelIntensity.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();

vAttributes = vStruct_VISRelIntensity as IAttributeDefinition;
// Same attribute value as the UV relative-intensity struct.
vAttributes.AddSmall(304, '\u0001');

// "LampIsOff" again lies outside the 0 to 100 percent range, at -1.0.
var vType_VISRelIntensity = DDK.CreateDouble(0, 100, 2);
vType_VISRelIntensity.Unit = vUnitPercent;
vType_VISRelIntensity.AddNamedValue("LampIsOff", -1.0);
var vType_VISRelIntensityWarning = DDK.CreateInt(0, 100);
vType_VISRelIntensityWarning.AddNamedValue("Off", 0);
vType_VISRelIntensityWarning.Unit = vUnitPercent;
var vType_VISRelIntensityLimit = DDK.CreateInt(0, 100);
vType_VISRelIntensityLimit.AddNamedValue("Off", 0);
vType_VISRelIntensityLimit.Unit = vUnitPercent;

m_prop_VISRelIntensity = vStruct_VISRelIntensity.CreateStandardProperty(StandardPropertyID.Value, 
                                 vType_VISRelIntensity);
m_prop_VISRelIntensity.AuditLevel = AuditLevel.SystemPrivilege;

m_prop_VISRelIntensityWarning = vStruct_VISRelIntensity.CreateStandardProperty(StandardPropertyID.WarningLimit, 
                                       vType_VISRelIntensityWarning);
// Hidden on Driver.Is670OrLess, the same as the UV warning and limit.
m_prop_VISRelIntensityWarning.ExcludeFromSymbolTable = Driver.Is670OrLess;
m_prop_VISRelIntensityWarning.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_VISRelIntensityWarning.OnSetProperty += On_VISRelIntensityWarning;
m_prop_VISRelIntensityWarning.OnPreflightSetProperty += OnPreflight_ChangePerformanceLimit;

m_prop_VISRelIntensityLimit = vStruct_VISRelIntensity.CreateStandardProperty(StandardPropertyID.Limit, 
                                   vType_VISRelIntensityLimit);
m_prop_VISRelIntensityLimit.ExcludeFromSymbolTable = Driver.Is670OrLess;
m_prop_VISRelIntensityLimit.AuditLevel = AuditLevel.SystemPrivilege;
m_prop_VISRelIntensityLimit.OnSetProperty += On_VISRelIntensityLimit;
m_prop_VISRelIntensityLimit.OnPreflightSetProperty += OnPreflight_ChangePerformanceLimit;

// Reading the VISRelIntensity struct directly returns the measured value.
vStruct_VISRelIntensity.DefaultGetProperty = m_prop_VISRelIntensity;

// Both VIS limits start at 0, the value named "Off".
m_prop_VISRelIntensityWarning.Update(0); // preset value
m_prop_VISRelIntensityLimit.Update(0);   // preset value

var vType_VISLampIntensity = DDK.CreateDouble(0, 1048560000.0, 0);
// The live VIS intensity uses the same step range and "LampIsOff" value as the UV intensity.
vType_VISLampIntensity.AddNamedValue("LampIsOff", -1.0);
vType_VISLampIntensity.Unit = vUnitSteps;
m_prop_VISLampIntensity = Device.CreateProperty("VISLampIntensity", 
                              Resources.hidVISLampIntensity, vType_VISLampIntensity);
m_prop_VISLampIntensity.AuditLevel = AuditLevel.SystemAccess; // SystemAccess because of potential "zeroing"
m_prop_VISLampIntensity.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();

// Factory and initial VIS intensities are integers in steps up to int.MaxValue, as for UV.
var vType_VISFactoryLampIntensity = DDK.CreateInt(0, int.MaxValue);
vType_VISFactoryLampIntensity.Unit = vUnitSteps;
m_prop_VISFactoryLampIntensity = Device.CreateProperty("VISFactoryLampIntensity", 
                                     Resources.hidVISFactoryLampIntensity, vType_VISFactoryLampIntensity);
m_prop_VISFactoryLampIntensity.AuditLevel = AuditLevel.SystemAccess;
m_prop_VISFactoryLampIntensity.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();

var vType_VISInitialLampIntensity = DDK.CreateInt(0, int.MaxValue);
vType_VISInitialLampIntensity.Unit = vUnitSteps;
m_prop_VISInitialLampIntensity = Device.CreateProperty("VISInitialLampIntensity", 
                                     Resources.hidVISInitialLampIntensity, vType_VISInitialLampIntensity);
m_prop_VISInitialLampIntensity.AuditLevel = AuditLevel.SystemAccess; // SystemAccess because of potential "zeroing"
m_prop_VISInitialLampIntensity.ExcludeFromSymbolTable = !Driver.Cfg.IsVISLampConfigured();
}
}
}
