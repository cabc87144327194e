/*
 * Presents an injector from the instrument-control configuration as a DDK device with an inject
 * command, a volume property, a position property and a tray description string. The constructor
 * builds the volume and position types according to the module kind (role CE, module types
 * starting with "7697", or every other injector), creates the inject handler from them and hooks
 * preflight, set-property, broadcast and command events. Integer positions map to raw location
 * names through m_NamedValuesMap, while m_LocationMap, m_TrayMap and m_VialMap hold the injector's
 * own locations, found by walking from its default location. Preflight handlers keep per-run
 * overrides and flags in the run context's custom data, which OnPreflightBegin or the volume
 * preflight handler must create before the injector part is read. Status changes that alter tray
 * types or wellplate identifiers rebuild the tray description and push it to its property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading;
using System.Globalization;

using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;

using Agilent.InstrumentControl.Interface;

using Agilent.InstrumentControl.Framework;
using Agilent.ICF.Driver.Properties;

namespace Agilent.ICF.Driver
{
    /// <summary>
    /// Derives from ICFGenericDevice, from which m_driver, m_ddk, m_device, DeviceDescription,
    /// DeviceID and AuditMessage come, since none of them is declared here.
    /// </summary>
    internal class ICFInjectorDevice : ICFGenericDevice
    {
        /// <summary>
        /// Injector from the instrument-control layer; the default volume and all location and
        /// volume validation go through it, and its device's role ID selects the CE branches.
        /// </summary>
        private readonly IICInjector m_Injector;
        /// <summary>
        /// Owns the position and volume properties and the inject command; it is assigned once in
        /// the constructor, and IsInjecting still guards against null.
        /// </summary>
        private readonly IInjectHandler m_InjectHandler;
        /// <summary>
        /// Holds the tray description shown to the client; updated in the constructor and again
        /// whenever OnStatusChanged sees a tray change.
        /// </summary>
        private readonly IStringProperty m_TrayDesciptionProperty;
        /// <summary>
        /// Maps each integer position to the raw location name built by CreatePositionType, such as
        /// "Vial 5" or "P1-A-1" in the general case, or just the number for CE and 7697 modules.
        /// </summary>
        private readonly Dictionary<int, string> m_NamedValuesMap = new Dictionary<int, string>();
        /// <summary>
        /// Position-to-location map filled by the walk in GenerateTrayDescription, with key 1 for
        /// the default location; it is cleared at the start of each regeneration.
        /// </summary>
        private readonly Dictionary<int, string> m_LocationMap = new Dictionary<int, string>();
        /// <summary>
        /// Tray part of each walked location as split by NormalizeLocationName, keyed 1, 2, 3 and
        /// so on by UpdateTubeAndVialMaps.
        /// </summary>
        private readonly Dictionary<int, string> m_TrayMap = new Dictionary<int, string>();
        /// <summary>
        /// Vial part of each walked location, filled in the same loop as m_TrayMap, so a position
        /// is present in both maps or in neither.
        /// </summary>
        private readonly Dictionary<int, string> m_VialMap = new Dictionary<int, string>();
        /// <summary>
        /// Last generated tray description; empty when generation threw or the method had no
        /// injectors, which OnBatchPreflightBegin reports as an error.
        /// </summary>
        private string m_TrayDescription = string.Empty;
        /// <summary>
        /// Created disabled; the inject command arms it with a 50 ms due time and period, and both
        /// its callback and a NoResponse broadcast disarm it again.
        /// </summary>
        private Timer m_CheckInjectResponseTimer;
        /// <summary>
        /// Last tray types read from the status resource; OnConnect resets these three, so after a
        /// connect any non-empty tray type counts as a change.
        /// </summary>
        private string m_TrayType = string.Empty;
        private string m_Tray2Type = string.Empty;
        private string m_Tray3Type = string.Empty;
        /// <summary>
        /// Last wellplate identifiers 1 to 16 read from the status resource; OnStatusChanged
        /// compares against them, and OnConnect does not reset them.
        /// </summary>
        private string m_TrayWellplateIdentifier = string.Empty;
        private string m_TrayWellplate2Identifier = string.Empty;
        private string m_TrayWellplate3Identifier = string.Empty;
        private string m_TrayWellplate4Identifier = string.Empty;
        private string m_TrayWellplate5Identifier = string.Empty;
        private string m_TrayWellplate6Identifier = string.Empty;
        private string m_TrayWellplate7Identifier = string.Empty;
        private string m_TrayWellplate8Identifier = string.Empty;
        private string m_TrayWellplate9Identifier = string.Empty;
        private string m_TrayWellplate10Identifier = string.Empty;
        private string m_TrayWellplate11Identifier = string.Empty;
        private string m_TrayWellplate12Identifier = string.Empty;
        private string m_TrayWellplate13Identifier = string.Empty;
        private string m_TrayWellplate14Identifier = string.Empty;
        private string m_TrayWellplate15Identifier = string.Empty;
        private string m_TrayWellplate16Identifier = string.Empty;

        /// <summary>
        /// Order matters here: m_Injector must be set before CreateVolumeType and the role checks
        /// read it, CreatePositionType must fill m_NamedValuesMap before the handler exists, and
        /// the tray description is generated only once the handler exists because the CE and 7697
        /// branches build it through the handler's layout builder.
        /// </summary>
        internal ICFInjectorDevice(ICFDriver driver, IDDK ddk, IICMethod method, IICInjector injector, IICDeviceDescription deviceDescription)
            : base(driver, ddk, deviceDescription, Resources.HID_InjectorDevice)
        {
            m_Injector = injector;
            // CreateVolumeType may already audit warnings through m_device when the maximum volume
            // or decimal places cannot be found.
            var volumeType = CreateVolumeType();

            double defaultInjectionVolume;
            string units;
            // Units and default volume come from the injector; the default is replaced below for
            // 7697 modules.
            m_Injector.GetDefaultVolume(out defaultInjectionVolume, out units);
            volumeType.Unit = units;

            // For a 7697 the volume is shown in percent with a default of 1.
            if (Is7697A())
            {
                var conv = new CmHelpers.UnitConversion();
                volumeType.Unit = conv.PhysUnitName(CmHelpers.UnitConversion.PhysUnitEnum.kPhysUnitPercent);
                defaultInjectionVolume = 1;
            }

            // Also fills m_NamedValuesMap; in the general case it generates a first tray
            // description too, which is replaced further down.
            var positionType = CreatePositionType(method);

            // The handler's properties take exactly the ranges, decimals and named values built
            // above.
            m_InjectHandler = m_device.CreateInjectHandler(volumeType, positionType);

            m_InjectHandler.PositionProperty.OnSetProperty += PositionProperty_OnSetProperty;
            m_InjectHandler.PositionProperty.OnPreflightSetProperty += PositionProperty_OnPreflightSetProperty;
            // Position starts at 1, a position every branch of CreatePositionType defines, and the
            // volume starts at the injector's default, or 1 for 7697 modules.
            m_InjectHandler.PositionProperty.Update(1);
            m_InjectHandler.VolumeProperty.OnSetProperty += VolumeProperty_OnSetProperty;
            m_InjectHandler.VolumeProperty.OnPreflightSetProperty += VolumeProperty_OnPreflightSetProperty;
            m_InjectHandler.VolumeProperty.Update(defaultInjectionVolume);

            m_InjectHandler.InjectCommand.OnPreflightCommand += InjectCommand_OnPreflightCommand;
            m_InjectHandler.InjectCommand.OnCommand += InjectCommand_OnCommand;

            // A failure while walking locations or building the layout leaves an empty description
            // instead of aborting construction; the next batch preflight reports the empty
            // description as an error.
            try
            {
                m_TrayDescription = GenerateTrayDescription(method);
            }
            catch (Exception)
            {
                m_TrayDescription = string.Empty;
            }

            // The description's string type is created with 25000 as its size argument, and every
            // change to the property is audited at the widest audit level.
            var description = m_ddk.CreateString(25000);
            m_TrayDesciptionProperty = m_device.CreateStandardProperty(StandardPropertyID.kStdPropTrayDescription, description);
            m_TrayDesciptionProperty.AuditLevel = AuditLevel.kAuditLevelAll;
            m_TrayDesciptionProperty.Update(m_TrayDescription);

            // Batch preflight validates each sample's position and volume, broadcasts can stop the
            // inject-response timer, and the preflight begin and end pair creates and completes
            // the per-run custom data.
            m_device.OnBatchPreflightBegin += OnBatchPreflightBegin;
            m_device.OnBatchPreflightSample += OnBatchPreflightSample;
            m_device.OnBroadcast += OnBroadcast;
            m_device.OnPreflightBegin += OnPreflightBegin;
            m_device.OnPreflightEnd += OnPreflightEnd;

            // The single-argument Timer constructor leaves the timer disabled until
            // InjectCommand_OnCommand arms it.
            m_CheckInjectResponseTimer = new Timer(CheckInjectResponse);
        }

        /// <summary>
        /// Disarms the inject-response timer on the NoResponse broadcast; every other broadcast is
        /// ignored.
        /// </summary>
        private void OnBroadcast(BroadcastEventArgs args)
        {
            var broadcast = args.Broadcast;
            if (broadcast == Broadcast.kBroadcastNoResponse)
            {
                m_CheckInjectResponseTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Timer callback; it only disarms the timer, so one arming normally yields one tick about
        /// 50 ms after the inject command.
        /// </summary>
        private void CheckInjectResponse(object state)
        {
            m_CheckInjectResponseTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Arms the timer with a 50 ms due time and a 50 ms period; the period only matters if
        /// neither the callback nor a broadcast has disarmed it yet.
        /// </summary>
        private void InjectCommand_OnCommand(CommandEventArgs args)
        {
            m_CheckInjectResponseTimer.Change(50, 50);
        }

        /// <summary>
        /// Clears the cached tray types so that the next OnStatusChanged treats any non-empty tray
        /// type as a change and regenerates the tray description; the wellplate identifiers keep
        /// their values.
        /// </summary>
        internal void OnConnect()
        {
            m_TrayType = string.Empty;
            m_Tray2Type = string.Empty;
            m_Tray3Type = string.Empty;
        }

        /// <summary>
        /// Requests updates on the batch preflight, installs batch custom data when none exists and
        /// logs an error if the tray description is empty. A null argument or a null batch
        /// preflight does nothing.
        /// </summary>
        private void OnBatchPreflightBegin(BatchPreflightEventArgs args)
        {
            if ((args != null) && (args.BatchPreflight != null))
            {
                args.BatchPreflight.UpdatesWanted = true;
                if (args.BatchPreflight.CustomData == null)
                {
                    args.BatchPreflight.CustomData = new BatchPreflightCustomData();
                }
                if (string.IsNullOrEmpty(m_TrayDescription))
                {
                    AuditMessage(AuditLevel.kAuditLevelError, Resources.ERR_TrayDescriptionEmpty);
                }
            }
        }

        /// <summary>
        /// Creates the run's driver custom data when absent; MyCustomData casts this object and
        /// reads its injector part, so this must run before the injector's preflight handlers read
        /// it.
        /// </summary>
        private void OnPreflightBegin(PreflightEventArgs args)
        {
            if (args.RunContext.CustomData == null)
            {
                args.RunContext.CustomData = new ICFDriverCustomData();
            }
        }

        /// <summary>
        /// A non-manual semantic or ready check on a 7697 module whose program uses this inject
        /// command gets the GC cycle-time check. InjectorNotInUse is then reset for every run and
        /// set only on 7697 modules whose program has no inject command, and OnBatchPreflightSample
        /// skips samples of such runs.
        /// </summary>
        private void OnPreflightEnd(PreflightEventArgs args)
        {
            if ((!args.RunContext.IsManual) && (args.RunContext.IsSemanticCheck || args.RunContext.IsReadyCheck) && Is7697A() && IsInjecting(args.RunContext))
            {
                CheckGcCycleTime(args.RunContext);
            }
            var customData = args.RunContext.CustomData as ICFDriverCustomData;
            if (customData != null)
            {
                customData.InjectorNotInUse = false;
                if (Is7697A())
                {
                  customData.InjectorNotInUse = !IsInjecting(args.RunContext);
                }
            }
        }

        /// <summary>
        /// Preflight of the inject command. A second inject in the same run is an error because the
        /// first already set HasInjectCommand, and injecting from a manual context outside a
        /// semantic check is also an error. The Position and Volume parameters, when given, become
        /// overrides that OnBatchPreflightSample uses instead of the sample's own values.
        /// </summary>
        private void InjectCommand_OnPreflightCommand(CommandEventArgs args)
        {
            var customData = MyCustomData(args.RunContext);
            if (customData.HasInjectCommand)
            {
                m_device.AuditMessage(AuditLevel.kAuditLevelError, Resources.ERR_OnlyOneInject);
            }
            if (!args.RunContext.IsSemanticCheck && args.RunContext.IsManual)
            {
                m_device.AuditMessage(AuditLevel.kAuditLevelError, Resources.ERR_NoManualInject);
            }
            // A parameter that is missing or of another type casts to null and records no
            // override.
            var positionValue = args.ParameterValue(m_InjectHandler.InjectCommand.FindParameter("Position")) as IIntParameterValue;
            if (positionValue != null)
            {
                customData.PositionOverride = positionValue.Value;
            }
            var volumeValue = args.ParameterValue(m_InjectHandler.InjectCommand.FindParameter("Volume")) as IDoubleParameterValue;
            if (volumeValue != null)
            {
                customData.VolumeOverride = volumeValue.Value;
            }
            // Set before the blank check so that the early return below cannot skip it.
            customData.HasInjectCommand = true;
            // WontInjectBlankRunSamples becomes true when the Blank parameter is missing or
            // explicitly 0; any other value, or a parameter without a value, leaves the flag as it
            // was.
            var blankValue = args.ParameterValue(m_InjectHandler.InjectCommand.FindParameter("Blank")) as IIntParameterValue;
            if (blankValue == null)
            {
                customData.WontInjectBlankRunSamples = true;
                return;
            }
            if (blankValue.Value.HasValue && blankValue.Value.Value == 0)
            {
                customData.WontInjectBlankRunSamples = true;
            }
        }

        /// <summary>
        /// Checks the (possibly overridden) injection position against what the injector supports
        /// and reports an error if it is not valid.
        /// </summary>
        /// <param name="position">The name of the injection position.</param>
        private void ValidateCmPosition(string position)
        {
            // The name is looked up among the normalized named values, so "Vial:5" gives position
            // 5; OnBatchPreflightSample wraps this call and reports any exception as an invalid
            // sample position.
            ValidateCmPosition(m_InjectHandler.PositionProperty.DataType.NamedValues[position].Value);
        }

        /// <summary>
        /// Checks the (possibly overridden) injection position against what the injector supports
        /// and reports an error if it is not valid.
        /// </summary>
        /// <param name="cmPosition">The injection position.</param>
        private void ValidateCmPosition(int cmPosition)
        {
            // The position is turned into the raw name from CreatePositionType before the injector
            // sees it, e.g. 221 becomes "P1-A-1" in the general case. A rejected location is
            // audited as an error with position, location and the injector's reason; nothing is
            // thrown.
            string location = LocationFromCmPosition(cmPosition);
            string reason;
            bool normalized = m_Injector.ValidateInjectionLocation(location, out reason);
            if (!normalized)
            {
                string msg = string.Format(Resources.ERR_InjectionLocationInvalid, cmPosition, location, reason);
                m_device.AuditMessage(AuditLevel.kAuditLevelError, msg);
            }
        }

        /// <summary>
        /// Checks the inject volume, possibly overridden, against what the injector supports.
        /// </summary>
        /// <param name="cmPosition">The injection position.</param>
        /// <param name="volume">The inject volume</param>
        private void ValidateCmVolume(string cmPosition, double volume)
        {
            // Same name-to-position lookup as ValidateCmPosition(string); exceptions from it are
            // caught by OnBatchPreflightSample.
            ValidateCmVolume(m_InjectHandler.PositionProperty.DataType.NamedValues[cmPosition].Value, volume);
        }

        /// <summary>
        /// Checks the inject volume, possibly overridden, against what the injector supports.
        /// </summary>
        /// <param name="cmPosition">The injection position.</param>
        /// <param name="volume">The inject volume</param>
        private void ValidateCmVolume(int cmPosition, double volume)
        {
            // The location goes along with the volume so the injector checks the volume for that
            // position; a rejection is audited as an error with volume, location and reason.
            string location = LocationFromCmPosition(cmPosition);
            string reason;
            bool verified = m_Injector.ValidateInjectionVolume(volume, location, out reason);
            if (!verified)
            {
                string msg = string.Format(Resources.ERR_InjectionVolumeInvalid, volume, location, reason);
                m_device.AuditMessage(AuditLevel.kAuditLevelError, msg);
            }
        }

        /// <summary>
        /// Returns the injector part of the driver custom data; callers rely on an
        /// ICFDriverCustomData already sitting on the run context.
        /// </summary>
        private ICFInjectorDeviceCustomData MyCustomData(IRunContext runContext)
        {
            var customData = runContext.CustomData as ICFDriverCustomData;
            return customData.InjectorDeviceCustomData;
        }

        /// <summary>
        /// Validates one sample of a batch. Samples of runs flagged InjectorNotInUse are skipped.
        /// Otherwise the sample's position name and inject volume are used, each replaced by an
        /// override from the inject command or a later property setting. The position is always
        /// validated, the volume only on modules not starting with "7697".
        /// </summary>
        private void OnBatchPreflightSample(SamplePreflightEventArgs args)
        {
            var customData = args.SamplePreflight.RunContext.CustomData as ICFDriverCustomData;
            if (customData != null && customData.InjectorNotInUse)
            {
                return;
            }

            string position = args.SamplePreflight.Position;
            double volume = args.SamplePreflight.InjectVolume;

            var customDataLocal = MyCustomData(args.SamplePreflight.RunContext);
            if (customDataLocal != null)
            {
                if (customDataLocal.PositionOverride != null)
                {
                    // Overrides are 1-based positions, so one is subtracted to index the
                    // named-value list: override 221 reads entry 220, which in the general case is
                    // "P1:A1".
                    position = m_InjectHandler.PositionProperty.DataType.NamedValues[customDataLocal.PositionOverride.Value - 1].Name;
                }
                if (customDataLocal.VolumeOverride != null)
                {
                    volume = customDataLocal.VolumeOverride.Value;
                }
            }
            // Any exception from a name lookup or a validation becomes an invalid-sample-position
            // error naming the position, and the batch preflight goes on with the next sample.
            try
            {
                ValidateCmPosition(position);
                if (!Is7697A())
                {
                    ValidateCmVolume(position, volume);
                }
            }
            catch (Exception)
            {
                string msg = string.Format(Resources.ERR_InvalidSamplePosition, position);
                m_device.AuditMessage(AuditLevel.kAuditLevelError, msg);
            }
        }

        /// <summary>
        /// Looks up the GC cycle time in the run's unresolved method: for every configured device
        /// it opens that method, reads the device's "method" resources and parses the property with
        /// the cycle-time ID. A later device with a parseable value overwrites an earlier one. If
        /// the time is smaller than the program time's minutes a warning is audited; a missing or
        /// unparseable value skips the check.
        /// </summary>
        private void CheckGcCycleTime(IRunContext runContext)
        {
            double? gcCycleTimeMetadata = null;

            using (IICConfig config = new Config())
            {
                config.Configuration = m_driver.ICFConfiguration;
                foreach (var deviceDescription in config.GetDeviceDescriptions())
                {
                    // The unresolved method is extracted again for each device; an empty result
                    // skips that device.
                    string unresolvedMethod = Helpers.ExtractUnresolvedMethod(runContext);
                    if (!string.IsNullOrEmpty(unresolvedMethod))
                    {
                        using (var method = new Method())
                        {
                            method.Configuration = config.Configuration;
                            method.Method = unresolvedMethod;

                            var resourceProvider = method.GetResourcesProvider(deviceDescription.DeviceID);
                            if (resourceProvider != null)
                            {
                                var resources = resourceProvider.GetResources("method");
                                if (resources != null)
                                {
                                    var descriptions = resources.Descriptions.GetPropertyDescriptions();
                                    foreach (var description in descriptions)
                                    {
                                        if (description.ID == "7697Method.TimingHeading.GCCycleTime")
                                        {
                                            IICResourcePropertyValueEditable value;
                                            IICResourceResult getResult;
                                            resources.GetResourceProperty(description.ID, out value, out getResult);
                                            var gcCycleTimeRes = value as IICResourcePropertyValueStringEditable;

                                            string gcCycleTime = gcCycleTimeRes.Value;
                                            double gcCycleTimeParsed;
                                            // TryParse uses the current culture; a failure leaves
                                            // any value found for an earlier device in place.
                                            if (double.TryParse(gcCycleTime, out gcCycleTimeParsed))
                                            {
                                                gcCycleTimeMetadata = gcCycleTimeParsed;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Example: a cycle time of 30 against a program time whose Minutes is 35 gives the
            // warning, while 40 against 35 does not.
            if (gcCycleTimeMetadata.HasValue && (runContext != null) && (gcCycleTimeMetadata.Value < runContext.ProgramTime.Minutes))
            {
                var msg = string.Format(Resources.WARN_GCCycleTimeSmallerPgmRunTime);
                m_device.AuditMessage(AuditLevel.kAuditLevelWarning, msg);
            }
        }

        /// <summary>
        /// Module types starting with "7697" get the percent volume, positions 1 to 111, no volume
        /// validation and the fixed three-tray-plus-priority layout.
        /// </summary>
        public bool Is7697A()
        {
            return DeviceDescription.ModuleType.StartsWith("7697");
        }

        /// <summary>
        /// Module types starting with "G7167" get 16 plates of positions instead of 2, both in
        /// CreatePositionType and in the cap of the location walk.
        /// </summary>
        private bool IsMultisampler()
        {
            return DeviceDescription.ModuleType.StartsWith("G7167");
        }

        /// <summary>
        /// Re-reads the status resource and compares the three tray types and sixteen wellplate
        /// identifiers with the cached values. Any difference sets trayHasChanged, and every cached
        /// value is overwritten either way. On a change the current non-empty values are audited
        /// and the tray description is rebuilt from the given method and pushed to its property.
        /// Without a resources provider nothing happens.
        /// </summary>
        internal void OnStatusChanged(IICMethod method)
        {
            bool trayHasChanged = false;
            IICResourcesProvider resourceProvider = m_driver.Control.GetResourcesProvider(this.DeviceID);
            if (resourceProvider != null)
            {
                IICResources[] resources = resourceProvider.GetResources();
                foreach (var resource in resources)
                {
                    if (resource.ID == "status")
                    {
                        IICResourcePropertyDescription[] descriptions = resource.Descriptions.GetPropertyDescriptions();
                        foreach (IICResourcePropertyDescription description in descriptions)
                        {
                            if (description.ID == "Tray_Type")
                            {
                                // ParseStatusValue fetches the provider again and returns an empty
                                // string when the property is missing or not a string, so a value
                                // that disappears counts as a change.
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayType != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayType = value;
                            }
                            if (description.ID == "Tray2_Type")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_Tray2Type != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_Tray2Type = value;
                            }
                            if (description.ID == "Tray3_Type")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_Tray3Type != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_Tray3Type = value;
                            }
                            if (description.ID == "Tray_Wellplate_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplateIdentifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplateIdentifier = value;
                            }
                            if (description.ID == "Tray_Wellplate2_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate2Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate2Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate3_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate3Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate3Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate4_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate4Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate4Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate5_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate5Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate5Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate6_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate6Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate6Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate7_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate7Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate7Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate8_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate8Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate8Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate9_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate9Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate9Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate10_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate10Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate10Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate11_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate11Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate11Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate12_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate12Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate12Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate13_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate13Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate13Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate14_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate14Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate14Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate15_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate15Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate15Identifier = value;
                            }
                            if (description.ID == "Tray_Wellplate16_Identifier")
                            {
                                string value = ParseStatusValue(description.ID);
                                if (m_TrayWellplate16Identifier != value)
                                {
                                    trayHasChanged = true;
                                }
                                m_TrayWellplate16Identifier = value;
                            }
                        }
                    }
                }
                // Example: with Tray_Type "A" and Tray_Wellplate_Identifier "X" set and all else
                // empty, the message is the change text followed by " Tray_Type:A,
                // Tray_Wellplate_Identifier:X"; empty values are left out.
                if (trayHasChanged)
                {
                    StringBuilder strbld = new StringBuilder();
                    strbld.Append(Resources.MSG_TrayHasChanged);
                    if (!string.IsNullOrEmpty(m_TrayType))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Type");
                        strbld.Append(":");
                        strbld.Append(m_TrayType);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_Tray2Type))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray2_Type");
                        strbld.Append(":");
                        strbld.Append(m_Tray2Type);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_Tray3Type))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray3_Type");
                        strbld.Append(":");
                        strbld.Append(m_Tray3Type);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplateIdentifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplateIdentifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate2Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate2_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate2Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate3Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate3_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate3Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate4Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate4_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate4Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate5Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate5_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate5Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate6Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate6_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate6Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate7Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate7_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate7Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate8Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate8_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate8Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate9Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate9_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate9Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate10Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate10_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate10Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate11Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate11_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate11Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate12Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate12_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate12Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate13Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate13_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate13Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate14Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate14_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate14Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate15Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate15_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate15Identifier);
                        strbld.Append(",");
                    }
                    if (!string.IsNullOrEmpty(m_TrayWellplate16Identifier))
                    {
                        strbld.Append(" ");
                        strbld.Append("Tray_Wellplate16_Identifier");
                        strbld.Append(":");
                        strbld.Append(m_TrayWellplate16Identifier);
                        strbld.Append(",");
                    }
                    string msg = strbld.ToString();
                    // Drops the comma after the last entry; if every value is empty only the
                    // change text remains.
                    msg = msg.TrimEnd(new char[] { ',' });
                    m_device.AuditMessage(AuditLevel.kAuditLevelMinor, msg);
                    // Same fallback as in the constructor: a failure leaves an empty description,
                    // which the next batch preflight reports.
                    try
                    {
                        m_TrayDescription = GenerateTrayDescription(method);
                    }
                    catch (Exception)
                    {
                        m_TrayDescription = string.Empty;
                    }
                    m_TrayDesciptionProperty.Update(m_TrayDescription);
                }
            }
        }

        /// <summary>
        /// Reads one property of the status resource as a string. The first "status" resource that
        /// has the property with a string value wins; a missing provider or property, or a
        /// non-string value, gives an empty string.
        /// </summary>
        private string ParseStatusValue(string resourceID)
        {
            IICResourcesProvider resourceProvider = m_driver.Control.GetResourcesProvider(this.DeviceID);
            if (resourceProvider != null)
            {
                IICResources[] resources = resourceProvider.GetResources();
                foreach (var resource in resources)
                {
                    if (resource.ID == "status")
                    {
                        IICResourcePropertyValueEditable value;
                        IICResourceResult getResult;
                        if (resource.GetResourceProperty(resourceID, out value, out getResult))
                        {
                            var stringvalue = value as IICResourcePropertyValueString;
                            if (stringvalue != null)
                            {
                                return stringvalue.Value;
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a rack description that follows KB F63404.
        /// </summary>
        /// <param name="method">The method used to create the driver, needed to enumerate the injection positions correctly.</param>
        /// <returns>The rack description.</returns>
        private string GenerateTrayDescription(IICMethod method)
        {
            // With no injectors in the method the description is empty, which batch preflight
            // later reports as an error.
            if (method.Injectors.GetLength(0) == 0)
            {
                return string.Empty;
            }

            // Locations are walked on the method's first injector, while the CE check and
            // validation elsewhere use m_Injector.
            IICInjector injector = method.Injectors[0];
            if (m_Injector.Device.RoleID == "CE")
            {
                // For CE a trivial description is built: 50 vials of diameter 5 on a circle, moving clockwise.
                var descBuilder = m_InjectHandler.CreateRackLayoutDescriptionBuilder();
                var tray = descBuilder.AddTray("", 0, 0);
                tray.SetEllipsoidForm(100, 100);
                var group = tray.AddTubesGroup();
                const double diameter = 5.0;
                group.SetEllipsoidForm(diameter, diameter);
                var seq = group.AddArc(50, 50 - diameter / 2, 50 - diameter / 2, 50, 0.0, -7.2 /* = -360.0 / 50.0*/);
                seq.AddNames(1);
                return descBuilder.Description;
            }
            else
            {
                // Walk the injector positions, starting at the default, and continuing until we hit a 
                // loop condition or can't get anything valid.
                int position = 1;
                // Clearing first lets a regeneration add keys again, since Dictionary.Add throws
                // on a key that already exists.
                m_LocationMap.Clear();
                string initial = injector.GetDefaultInjectionLocation();
                string loc = initial;
                // An empty default location is audited but not stored; the walk still starts from
                // it, and the first location found then gets key 2.
                if (string.IsNullOrEmpty(loc))
                {
                    m_device.AuditMessage(AuditLevel.kAuditLevelNone, "GetDefaultInjectionLocation returned an empty value");
                }
                else
                {
                    m_LocationMap.Add(position, loc);
                }
                string newloc;
                // Each step asks for the location one after the previous one; the walk stops when
                // the injector cannot increment, when a location repeats, when a location fails
                // validation, or at the cap below.
                while (injector.IncrementInjectionLocation(initial, 1, out newloc))
                {
                    string dummy;
                    if (m_LocationMap.ContainsValue(newloc) || !injector.ValidateInjectionLocation(newloc, out dummy))
                    {
                        break;
                    }
                    position++;
                    initial = newloc;
                    loc = initial;
                    m_LocationMap.Add(position, loc);
                    // The cap is 220 vials plus 384 positions per plate (the 16 by 24 grid of
                    // CreatePositionType) plus 10: 220 + 2 * 384 + 10 = 998, or 220 + 16 * 384 +
                    // 10 = 6374 for G7167 modules. The check runs after adding, so position 999 is
                    // stored before the loop stops.
                    if (position > 220 + (IsMultisampler() ? 16 : 2) * 384 + 10)
                    {
                        break;
                    }
                }

                // Splits every walked location into tray and vial, which AppendTray and
                // PositionFromPosition read afterwards.
                UpdateTubeAndVialMaps();

                SelfTest(position);

                // For 7697 modules the layout ignores the walked locations and uses three fixed
                // trays plus a priority tray, built through the handler's layout builder; the maps
                // above are still filled.
                if (Is7697A())
                {
                    var descBuilder = m_InjectHandler.CreateRackLayoutDescriptionBuilder();
                    Add7697TrayToDescription(descBuilder, 0);
                    Add7697TrayToDescription(descBuilder, 1);
                    Add7697TrayToDescription(descBuilder, 2);
                    Add7697PriorityTrayToDescription(descBuilder);
                    return descBuilder.Description;
                }

                // Each AppendTray call consumes the run of consecutive positions sharing one tray
                // name and returns its length, which is at least 1, so the loop always advances.
                // Trays are started only at positions below the last walked position.
                var sb = new StringBuilder(512);
                int nextStartPosition = 1;
                while (nextStartPosition < position)
                {
                    string traysdef;
                    int cnt = AppendTray(nextStartPosition, out traysdef);
                    sb.Append(traysdef);
                    sb.Append(";");
                    nextStartPosition += cnt;
                }
                // Definitions are joined with ';'; all spaces, including those AppendTray writes
                // before closing braces, are removed and the trailing ';' is trimmed.
                string traydef = sb.ToString().Replace(" ", "").TrimEnd(new char[] { ';' });
                return traydef;
            }
        }

        /// <summary>
        /// Adds tray number 0, 1 or 2 as "Tray 1" to "Tray 3". Each tray shifts 8.5 units right per
        /// number (x from 4.5 to 12.5 for tray 0, 13 to 21 for tray 1, 21.5 to 29.5 for tray 2) and
        /// holds a 3 by 12 grid of 36 tubes numbered from 1 + 36 * number, i.e. 1, 37 and 73, so
        /// the three trays cover 1 to 108.
        /// </summary>
        private static void Add7697TrayToDescription(IRackLayoutDescriptionBuilder descBuilder, short trayNumber)
        {
            var tray = descBuilder.AddTray("Tray " + (trayNumber + 1).ToString(), 0, 0);
            tray.SetRectangularForm(4.5 + (trayNumber * 8.5), 0, 12.5 + (trayNumber * 8.5), 44);
            var group = tray.AddTubesGroup();
            group.SetEllipsoidForm(2.5, 2.5);
            var seq = group.AddRectangle(3, 12, 4.6 + (trayNumber * 8.5), 39, 2.65, -3.5);
            seq.AddEnumeration(EnumerationScheme.kEnumLeftToRightTopToBottom, 1 + (trayNumber * 36), 1);
        }

        /// <summary>
        /// The priority tray sits left of the main trays (x from 0 to 4) and holds 3 tubes numbered
        /// from 109, so together with the main trays the layout covers 1 to 111, the range
        /// CreatePositionType gives 7697 modules.
        /// </summary>
        private static void Add7697PriorityTrayToDescription(IRackLayoutDescriptionBuilder descBuilder)
        {
            var tray = descBuilder.AddTray("Priority", 0, 0);
            tray.SetRectangularForm(0, 31.5, 4, 42);
            var group = tray.AddTubesGroup();
            group.SetEllipsoidForm(2.5, 2.5);
            var seq = group.AddRectangle(1, 3, 0.7, 39, 2.65, -3.5);
            seq.AddEnumeration(EnumerationScheme.kEnumLeftToRightTopToBottom, 109, 1);
        }


        /// <summary>
        /// Builds one tray definition for the run of positions starting at startPosition and
        /// returns the run's length. The run ends at the first position whose tray name differs,
        /// and positions missing from m_TrayMap read as empty. The tray is drawn as one column of
        /// round tubes 2.5 wide, one per position, enumerated with their vial names.
        /// </summary>
        private int AppendTray(int startPosition, out string trayDef)
        {
            string trayName = TrayFromPosition(startPosition);

            int tubesInSeq;
            // Counting starts with startPosition itself, which always matches, so tubesInSeq is at
            // least 1.
            for (tubesInSeq = 0; TrayFromPosition(startPosition + tubesInSeq) == trayName; tubesInSeq++)
            {
                ;
            }

            // Since nothing is known about how many tubes will be listed in the next tray, use only one tube group
            int tubeGroups = 1;

            const double longTrayTubeDiameter = 2.5;
            const double tubeSpacingRatio = 0.2;

            // The tube pitch is the diameter plus 20 % spacing: 2.5 + 0.5 = 3.0 in both
            // directions.
            double dx = longTrayTubeDiameter + longTrayTubeDiameter * tubeSpacingRatio;
            double dy = longTrayTubeDiameter + longTrayTubeDiameter * tubeSpacingRatio;

            int cols = 1;
            int rows = tubesInSeq;
            // Example for 220 positions: width = 1 * 3.0 + 0.5 = 3.5 and height = 220 * 3.0 + 0.5
            // = 660.5.
            double width = cols * dx + longTrayTubeDiameter * tubeSpacingRatio;
            double height = rows * dy + longTrayTubeDiameter * tubeSpacingRatio;

            // The negative pitch lists tubes downwards from the first tube at ypos = height - 3.0,
            // which is 657.5 in the example.
            dy = -dy;

            const double CentrifugalForceX = 1.0;
            double stepY = -height;
            double xpos = CentrifugalForceX;
            double ypos = height + dy;

            // Add space on the right hand side to prevent icon overlap in Tray Rack.
            double cx = (width + CentrifugalForceX) * tubeGroups;
            double cy = height;
            // With the example width the tray is (3.5 + 1.0) * 1 * 1.2 = 5.4 wide and 660.5 high.
            cx *= 1.2;

            StringBuilder sb = new StringBuilder(512);
            CultureInfo c = CultureInfo.InvariantCulture;

            // The tray name serves both as the tray label and as its position prefix; doubled
            // braces in the format strings produce literal braces.
            sb.AppendFormat("tray{{\"{0}\";PosPrefix{{\"{0}\"}};InvalidRackDescription;pos{{0;0}};", trayName);
            // The invariant culture keeps '.' as decimal separator, e.g. "form{rect;0;0;5.4;660.5
            // }" for the example.
            sb.AppendFormat(c, "form{{rect;{0:f0};{1:f0};{2:f1};{3:f1} }}", 0, 0, cx, cy);
            for (int tubesgrp = 0; tubesgrp < tubeGroups; tubesgrp++)
            {
                sb.Append(";tubes{");
                sb.AppendFormat(c, "form{{elli;{0:f1};{1:f1} }};", longTrayTubeDiameter, longTrayTubeDiameter);
                // dx and dy are printed with f0, so the 3.0 pitch appears as 3 and -3, e.g. "rect{
                // 1;220;1.0;657.5;3;-3;enum{" for the example.
                sb.AppendFormat(c, "rect{{ {0:d};{1:d};{2:f1};{3:f1};{4:f0};{5:f0};enum{{\"", cols, rows, xpos, ypos, dx, dy);
                for (int tubes = 0; tubes < tubesInSeq; tubes++)
                {
                    // Vial names are joined with ':', e.g. "1:2:3" for vials or "A1:A2:A3" for
                    // plate wells.
                    sb.AppendFormat(c, "{0}:", VialFromPosition(startPosition + tubes));
                }
                // Remove last character, which must be a ':'.
                sb.Remove(sb.Length - 1, 1);
                sb.Append("\"}}");
                sb.Append("}");
                // Offsets for a following group; since stepY equals -height, ypos stays the same
                // and groups would sit side by side. With a single group these have no effect.
                xpos += width + CentrifugalForceX;
                ypos -= height + stepY;
            }
            sb.Append("}");
            trayDef = sb.ToString();
            return tubesInSeq;
        }

        /// <summary>
        /// Rebuilds the tray and vial maps from m_LocationMap, numbering entries 1, 2, 3 and so on
        /// in enumeration order rather than copying its keys; e.g. "Vial 7" yields tray "Vial" and
        /// vial "7", "P2-C-5" yields "P2" and "C5".
        /// </summary>
        private void UpdateTubeAndVialMaps()
        {
            int positions = 1;
            m_TrayMap.Clear();
            m_VialMap.Clear();
            string tray;
            string vial;
            foreach (var keyVal in m_LocationMap)
            {
                NormalizeLocationName(keyVal.Value, out tray, out vial);
                m_TrayMap.Add(positions, tray);
                m_VialMap.Add(positions, vial);
                positions++;
            }
        }

        private void SelfTest(int nofPositions)
        {
        }

        /// <summary>
        /// Position-to-name lookup used by validation; an unknown position falls back to the name
        /// of position 1.
        /// </summary>
        private string LocationFromCmPosition(int position)
        {
            if (m_NamedValuesMap.ContainsKey(position))
            {
                return m_NamedValuesMap[position];
            }
            else
            {
                return m_NamedValuesMap[1];
            }
        }

        internal IICInjector Injector { get { return m_Injector; } }

        internal string InjectorID { get { return m_Injector.ID; } }

        /// <summary>
        /// The current position is mapped through the walked locations, not through the names built
        /// by CreatePositionType.
        /// </summary>
        internal string InjectionLocation { get { return LocationFromPosition(m_InjectHandler.PositionProperty.Value.Value); } }

        internal double Volume
        {
            get { return m_InjectHandler.VolumeProperty.Value.Value; }
            set { m_InjectHandler.VolumeProperty.Update(value); }
        }

        internal IDoubleProperty InjectionVolumeProperty { get { return m_InjectHandler.VolumeProperty; } }

        internal IIntProperty InjectionPositionProperty { get { return m_InjectHandler.PositionProperty; } }

        /// <summary>
        /// Preflight of a volume setting. The volume is checked at the current position unless the
        /// module is a 7697, or the setting is at the initial time of a run that already has a
        /// volume override from the inject command. Only settings after the initial time are stored
        /// as the run's volume override.
        /// </summary>
        private void VolumeProperty_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            var setevent = args as SetDoublePropertyEventArgs;
            double? volume = setevent.NewValue;
            if (volume != null)
            {
                int? position = this.m_InjectHandler.PositionProperty.Value;
                if (position != null)
                {
                    int pos = this.m_InjectHandler.PositionProperty.Value.Value;

                    bool validate = true;
                    if (args.RetentionTime.Initial)
                    {
                        // The custom data may not exist yet when a property is set at the initial
                        // time, so it is created here the same way OnPreflightBegin does.
                        if (args.RunContext.CustomData == null)
                        {
                            args.RunContext.CustomData = new ICFDriverCustomData();
                        }
                        var customData = MyCustomData(args.RunContext);
                        if (customData != null)
                        {
                            if (customData.VolumeOverride != null)
                            {
                                validate = false;
                            }
                        }
                    }

                    if (Is7697A())
                    {
                        validate = false;
                    }
                    if (validate)
                    {
                        ValidateCmVolume(pos, volume.Value);
                    }
                }
            }
            if (args.RetentionTime.Initial)
            {
                return;
            }

            // Only update the data structure of each curve-sample once, 
            // not for every property read during the curve building process
            var customDataCurve = MyCustomData(args.RunContext);
            customDataCurve.VolumeOverride = volume;
        }

        /// <summary>
        /// Preflight of a position setting: every non-null position is validated, and settings
        /// after the initial time also become the run's position override, which
        /// OnBatchPreflightSample prefers over the sample's own position.
        /// </summary>
        private void PositionProperty_OnPreflightSetProperty(SetPropertyEventArgs args)
        {
            var setevent = args as SetIntPropertyEventArgs;
            var position = setevent.NewValue;
            if (position != null)
            {
                ValidateCmPosition(position.Value);
            }

            if (args.RetentionTime.Initial)
            {
                return;
            }

            // Only update the data structure of each curve-sample once, 
            // not for every property read during the curve building process
            var customData = MyCustomData(args.RunContext);
            customData.PositionOverride = position;
        }

        /// <summary>
        /// Applies a new volume to the property; a null value leaves the property unchanged.
        /// </summary>
        private void VolumeProperty_OnSetProperty(SetPropertyEventArgs args)
        {
            var setevent = args as SetDoublePropertyEventArgs;
            double? volume = setevent.NewValue;
            if (volume != null)
            {
                m_InjectHandler.VolumeProperty.Update(volume.Value);
            }
        }

        /// <summary>
        /// Applies a new position to the property; a null value leaves the property unchanged.
        /// </summary>
        private void PositionProperty_OnSetProperty(SetPropertyEventArgs args)
        {
            var setevent = args as SetIntPropertyEventArgs;
            var position = setevent.NewValue;
            if (position != null)
            {
                m_InjectHandler.PositionProperty.Update(position.Value);
            }
        }

        /// <summary>
        /// Parses most recent injector resource properties: MaxInjectionVolume, NeedleLeft_MaxInjectionVolume, etc.
        /// </summary>
        /// <param name="value">Max injector volume as supported by the injector.</param>
        /// <param name="digits">Decimal places for injector volume target.</param>
        /// <param name="deviceID">The device that provided the values.</param>
        private void ParseConfigResource(out double? value, out int? digits, out string deviceID)
        {
            // All outputs start unset; value and digits stay null when no device's config resource
            // carries these properties, and CreateVolumeType then falls back to defaults.
            value = default(double?);
            digits = default(int?);
            deviceID = string.Empty;

            using (var config = new Config())
            {
                config.Configuration = m_driver.ICFConfiguration;
                var descriptions = config.GetDeviceDescriptions();
                foreach (var description in descriptions)
                {
                    // Each configured device is logged with its ID, display name, index, module
                    // type, role and serial number.
                    var msg = string.Format(Resources.MSG_FoundDevice, description.DeviceID, description.DisplayName,
                        description.IndexWithinRole, description.ModuleType, description.RoleID, description.RoleName, description.SerialNumber);
                    m_device.AuditMessage(AuditLevel.kAuditLevelMinor, msg);
                    var provider = config.GetResourcesProvider(description.DeviceID);
                    if (provider != null)
                    {
                        var resources = provider.GetResources();
                        foreach (var resource in resources)
                        {
                            if (resource.ID != "config")
                            { // Skip unimportant resources
                                continue;
                            }
                            IICResourcePropertyDescription[] properties = resource.Descriptions.GetPropertyDescriptions();
                            foreach (var property in properties)
                            {
                                // From the property descriptions, the default of
                                // MaxInjectionVolume replaces value and digits outright, while the
                                // left and right needle defaults keep the larger of old and new;
                                // defaults 100, 40 and 900 in that order give 900.
                                if (property.ID == "MaxInjectionVolume")
                                {
                                    var defaultValue = property.Default;
                                    ResourceParser.GetValueText(property, defaultValue.CreateDefaultValue(), false);
                                    ResourceParser.GetValueText(property, defaultValue.CreateDefaultValue(), true);
                                    value = ResourceParser.GetValueAsDouble(defaultValue.CreateDefaultValue());
                                    digits = ResourceParser.GetDecimalPlaces(property.FormattingInfos);
                                    // deviceID ends up as the last device whose descriptions carry
                                    // any of these properties; CreateVolumeType passes it to the
                                    // method-resource lookup.
                                    deviceID = description.DeviceID;
                                }
                                if (property.ID == "NeedleLeft_MaxInjectionVolume")
                                {
                                    var defaultValue = property.Default;
                                    ResourceParser.GetValueText(property, defaultValue.CreateDefaultValue(), false);
                                    ResourceParser.GetValueText(property, defaultValue.CreateDefaultValue(), true);
                                    var value2 = ResourceParser.GetValueAsDouble(defaultValue.CreateDefaultValue());
                                    if (value.HasValue && value2.HasValue)
                                    {
                                        value = Math.Max(value.Value, value2.Value);
                                    }
                                    else
                                    {
                                        value = value2;
                                    }
                                    var digits2 = ResourceParser.GetDecimalPlaces(property.FormattingInfos);
                                    if (digits.HasValue && digits2.HasValue)
                                    {
                                        digits = Math.Max(digits.Value, digits2.Value);
                                    }
                                    else
                                    {
                                        digits = digits2;
                                    }
                                    deviceID = description.DeviceID;
                                }
                                if (property.ID == "NeedleRight_MaxInjectionVolume")
                                {
                                    var defaultValue = property.Default;
                                    ResourceParser.GetValueText(property, defaultValue.CreateDefaultValue(), false);
                                    ResourceParser.GetValueText(property, defaultValue.CreateDefaultValue(), true);
                                    var value2 = ResourceParser.GetValueAsDouble(defaultValue.CreateDefaultValue());
                                    if (value.HasValue && value2.HasValue)
                                    {
                                        value = Math.Max(value.Value, value2.Value);
                                    }
                                    else
                                    {
                                        value = value2;
                                    }
                                    var digits2 = ResourceParser.GetDecimalPlaces(property.FormattingInfos);
                                    if (digits.HasValue && digits2.HasValue)
                                    {
                                        digits = Math.Max(digits.Value, digits2.Value);
                                    }
                                    else
                                    {
                                        digits = digits2;
                                    }
                                    deviceID = description.DeviceID;
                                }
                            }
                            
                            // try custom driver way
                            IICResourcePropertyValueEditable propValue;
                            IICResourceResult getResult;
                            // Current values then apply the same rules on top of the description
                            // defaults: MaxInjectionVolume overwrites, the needle values keep the
                            // larger number. Digits and deviceID are not touched here.
                            if (resource.GetResourceProperty("MaxInjectionVolume", out propValue, out getResult))
                            {
                                value = ResourceParser.GetValueAsDouble(propValue);
                            }
                            if (resource.GetResourceProperty("NeedleLeft_MaxInjectionVolume", out propValue, out getResult))
                            {
                                var value2 = ResourceParser.GetValueAsDouble(propValue);
                                if (value.HasValue && value2.HasValue)
                                {
                                    value = Math.Max(value.Value, value2.Value);
                                }
                                else
                                {
                                    value = value2;
                                }
                            }
                            if (resource.GetResourceProperty("NeedleRight_MaxInjectionVolume", out propValue, out getResult))
                            {
                                var value2 = ResourceParser.GetValueAsDouble(propValue);
                                if (value.HasValue && value2.HasValue)
                                {
                                    value = Math.Max(value.Value, value2.Value);
                                }
                                else
                                {
                                    value = value2;
                                }
                            }
                        }
                    }
                }
            }   
        }

        /// <summary>
        /// Builds the volume type. CE devices get a fixed range of 1 to 1 with one decimal, 7697
        /// modules 1 to 1 with no decimals, shown in percent by the constructor, and every other
        /// injector 0 up to the configured maximum.
        /// </summary>
        private ITypeDouble CreateVolumeType()
        {
            ITypeDouble volumeType;
            if (m_Injector.Device.RoleID == "CE")
            {
                volumeType = m_ddk.CreateDouble(1, 1, 1);
            }
            else if (Is7697A())
            {
                volumeType = m_ddk.CreateDouble(1, 1, 0);
            }
            else
            {
                double? maxInjectionVolume;
                int? digitsInjectionVolume;
                string deviceID;
                // The decimal places of the default method's Injection_Volume resource for the
                // chosen device take precedence over those from the config resource.
                ParseConfigResource(out maxInjectionVolume, out digitsInjectionVolume, out deviceID);
                using (var method = new Method())
                {
                    method.Configuration = m_driver.ICFConfiguration;
                    method.Method = method.DefaultMethod;
                    double? methPropMaxVol;
                    int? methPropDigInjVol;
                    double? methPropMinPitchNeedLeft, methPropMinPitchNeedRight;
                    string methPropPitchMethod;
                    m_driver.ParseMethodResource(method, deviceID, "Injection_Volume",
                        out methPropMaxVol, out methPropDigInjVol, out methPropMinPitchNeedLeft, out methPropMinPitchNeedRight, out methPropPitchMethod);
                    if (methPropDigInjVol.HasValue)
                    {
                        digitsInjectionVolume = methPropDigInjVol.Value;
                    }
                }

                // Missing values fall back to a maximum of 1000 and 2 decimals, each with a
                // warning naming the device, so the type can always be built.
                if (!maxInjectionVolume.HasValue)
                {
                    maxInjectionVolume = 1000;
                    var msg = string.Format(Resources.ERR_DetermineMaxInjectionVolume, this.m_device.Name, maxInjectionVolume);
                    m_device.AuditMessage(AuditLevel.kAuditLevelWarning, msg);
                }
                if (!digitsInjectionVolume.HasValue)
                {
                    digitsInjectionVolume = 2;
                    var msg = string.Format(Resources.ERR_DetermineDigInjectionVolume, this.m_device.Name, digitsInjectionVolume);
                    m_device.AuditMessage(AuditLevel.kAuditLevelWarning, msg);
                }
                volumeType = m_ddk.CreateDouble(0, maxInjectionVolume.Value, digitsInjectionVolume.Value);
            }

            return volumeType;
        }

        /// <summary>
        /// Builds the integer position type and the matching m_NamedValuesMap. CE devices get 1 to
        /// 50 and 7697 modules 1 to 111, each named by its number. Every other injector gets 220
        /// vials followed by 2 plates, or 16 for G7167 modules, of 16 rows by 24 columns.
        /// </summary>
        private ITypeInt CreatePositionType(IICMethod method)
        {
            m_NamedValuesMap.Clear();
            ITypeInt positionType;
            CultureInfo ctx = CultureInfo.InvariantCulture;
            if (m_Injector.Device.RoleID == "CE")
            {
                positionType = m_ddk.CreateInt(1, 50);
                for (int i = 1; i <= 50; i++)
                {
                    string strPos = string.Format(ctx, "{0}", i);
                    m_NamedValuesMap.Add(i, strPos);
                    positionType.AddNamedValue(strPos, i);
                }
            }
            else if (Is7697A())
            {
                positionType = m_ddk.CreateInt(1, 111);
                for (int i = 1; i <= 111; i++)
                {
                    string strPos = string.Format(ctx, "{0}", i);
                    m_NamedValuesMap.Add(i, strPos);
                    positionType.AddNamedValue(strPos, i);
                }
            }
            else
            {
                // The vial positions come first in the list, followed by the plate positions.
                int nrLocs = 1;
                int i;
                // Positions 1 to 220 are "Vial 1" to "Vial 220".
                for (i = 1; i <= 220; i++)
                {
                    string loc = string.Format(ctx, "Vial {0}", i);
                    m_NamedValuesMap.Add(nrLocs, loc);
                    nrLocs++;
                }


                i = 1;
                // Plate positions follow: 221 is "P1-A-1", 244 is "P1-A-24", 245 is "P1-B-1" and
                // 605 is "P2-A-1", since each plate adds 16 * 24 = 384 positions.
                while (i <= (IsMultisampler() ? 16 : 2))
                {
                    for (int row = 1; row <= 16; row++)
                    {
                        for (int col = 1; col <= 24; col++)
                        {
                            char rowchr = (char)('A' + row - 1);
                            string loc = string.Format(ctx, "P{0}-{1}-{2}", i, rowchr, col);
                            m_NamedValuesMap.Add(nrLocs, loc);
                            nrLocs++;
                            }
                        }
                    i++;
                }
                // nrLocs points one past the last name, so it is decremented to give the maximum:
                // 220 + 2 * 384 = 988, or 220 + 16 * 384 = 6364 for G7167 modules.
                nrLocs--;
                positionType = m_ddk.CreateInt(1, nrLocs);

                string strPositions = string.Format(Resources.MSG_PositionMap);
                
                string tray;
                string vial;
                string striPosition;
                string strNormalized;
                // Named values use the normalized names, e.g. "Vial:5" and "P1:A1", while
                // m_NamedValuesMap keeps the raw names that the injector validates.
                foreach (var nmval in m_NamedValuesMap)
                {
                    strNormalized = NormalizeLocationName(nmval.Value, out tray, out vial);
                    int normalizedID = nmval.Key;
                    striPosition = string.Format(Resources.MSG_PositionMapping, strNormalized, normalizedID);
                    positionType.AddNamedValue(strNormalized, nmval.Key);
                }


                // Only the named positions are accepted as values.
                positionType.NamedValuesOnly = true;
                // Fills the location, tray and vial maps before the handler exists, which this
                // branch of GenerateTrayDescription does not use; the constructor regenerates the
                // description once the handler is there.
                try
                {
                    m_TrayDescription = GenerateTrayDescription(method);
                }
                catch (Exception)
                {
                    m_TrayDescription = string.Empty;
                }
            }

            return positionType;
        }

        /// <summary>
        /// Splits a location name into tray and vial and builds the normalized location name.
        /// </summary>
        /// <returns>The normalized location name.</returns>
        internal string NormalizeLocationName(string name, out string tray, out string vial)
        {
            // Vial names: "Vial 12" gives tray "Vial", vial "12" and "Vial:12". The match is not
            // anchored, so it also fires inside a longer name.
            Regex vialname = new Regex(@"(Vial)\s(\d+)");
            Match m = vialname.Match(name);
            if (m.Success)
            {
                tray = m.Groups[1].Captures[0].ToString();
                vial = m.Groups[2].Captures[0].ToString();
                return tray + ":" + vial;
            }

            // Plate names: "P1-A-1" gives tray "P1", vial "A1" and "P1:A1"; the row must be a
            // single capital letter.
            Regex name3x8 = new Regex(@"(\w+)-([A-Z])-(\d+)");
            Match m3x8 = name3x8.Match(name);
            if (m3x8.Success)
            {
                tray = m3x8.Groups[1].Captures[0].ToString();
                vial = m3x8.Groups[2].Captures[0].ToString() + m3x8.Groups[3].Captures[0].ToString();
                return tray + ":" + vial;
            }

            // On 7697 modules any other name passes through unchanged with an empty tray, so a
            // position name is just its number.
            if (Is7697A())
            {
                tray = string.Empty;
                vial = name;
                return name;
            }
            // Fallback to just replacing everything with underscore instead.
            foreach (var ch in name)
            {
                if (!char.IsLetterOrDigit(ch) && (ch != '_') && (ch != '%'))
                {
                    name = name.Replace(ch, '_');
                }
            }
            tray = name;
            vial = "1";
            return tray + ":" + vial;
        }

        /// <summary>
        /// Forwards to the handler's NotifyInjectResponse; the caller decides when an inject has
        /// been answered.
        /// </summary>
        internal void NotifyInjectResponse()
        {
            m_InjectHandler.NotifyInjectResponse();
        }

        /// <summary>
        /// Turns a normalized "tray:vial" name back into a walked position. CE names are parsed as
        /// integers, and int.Parse throws on non-numeric text. Otherwise positions 1 up to the
        /// location count are scanned, comparing "tray:vial" and, on 7697 modules, also the bare
        /// vial name; the first match wins and no match gives 1.
        /// </summary>
        internal int PositionFromPosition(string position)
        {
            if (m_Injector.Device.RoleID == "CE")
            {
                return int.Parse(position, CultureInfo.InvariantCulture);
            }
            else
            {
                for (int loc = 1; loc <= m_LocationMap.Count; loc++)
                {
                    string cur_Pos = TrayFromPosition(loc) + ":" + VialFromPosition(loc);
                    if (cur_Pos == position)
                    {
                        return loc;
                    }
                    if (Is7697A())
                    {
                        cur_Pos = VialFromPosition(loc);
                        if (cur_Pos == position)
                        {
                            return loc;
                        }
                    }
                }
                return 1;
            }
        }

        /// <summary>
        /// CE positions are their own names. Otherwise the walked location for the position is
        /// returned; a missing or empty entry is audited as critical and replaced by the location
        /// of position 1.
        /// </summary>
        internal string LocationFromPosition(int position)
        {
            if (m_Injector.Device.RoleID == "CE")
            {
                return position.ToString(CultureInfo.InvariantCulture);
            }

            if (m_LocationMap.ContainsKey(position) && !string.IsNullOrEmpty(m_LocationMap[position]))
            {
                return m_LocationMap[position];
            }

            AuditMessage(AuditLevel.kAuditLevelCritical, Resources.ERR_LocationMapUnavailable);
            return m_LocationMap[1];
        }

        /// <summary>
        /// Missing positions read as empty, which is what ends a tray run in AppendTray.
        /// </summary>
        internal string TrayFromPosition(int position)
        {
            if (m_TrayMap.ContainsKey(position))
            {
                return m_TrayMap[position];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Missing positions read as empty, like TrayFromPosition.
        /// </summary>
        internal string VialFromPosition(int position)
        {
            if (m_VialMap.ContainsKey(position))
            {
                return m_VialMap[position];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reverse lookup from a walked location to its key; an unknown location gives 1, the same
        /// fallback as PositionFromPosition.
        /// </summary>
        internal int PositionFromLocation(string location)
        {
            if (m_LocationMap.ContainsValue(location))
            {
                foreach (var kv in m_LocationMap)
                {
                    if (kv.Value == location)
                    {
                        return kv.Key;
                    }
                }
            }
            return 1;
        }

        internal IIntProperty PositionProperty()
        {
            return m_InjectHandler.PositionProperty;
        }

        internal IInjectHandler InjectHandler()
        {
            return m_InjectHandler;
        }

        /// <summary>
        /// Returns the Name of the named value the indexer finds for cmPosition, i.e. the name
        /// exactly as it was registered.
        /// </summary>
        internal string CasedCmPosition(string cmPosition)
        {
            return m_InjectHandler.PositionProperty.DataType.NamedValues[cmPosition].Name;
        }
		

        /// <summary>
        /// True only when the run's program steps include a command step that invokes this device's
        /// inject command; a missing handler, null program steps or no command steps give false.
        /// </summary>
        public bool IsInjecting(IRunContext runContext)
        {
            if (m_InjectHandler == null)
            {
                return false;
            }
            if (runContext.ProgramSteps != null)
            {
                var commandSteps = runContext.ProgramSteps.OfType<ICommandStep>().ToList();
                if (!commandSteps.Any())
                {
                    return false;
                }
                foreach (var commandStep in commandSteps)
                {
                    if ((commandStep != null) && (commandStep.Command == m_InjectHandler.InjectCommand))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
