/*
 * Mirrors one instrument module and its nested submodules as a DDK device. Each device carries
 * read-only string, numeric and boolean properties built from a DeviceConfig and refreshed from
 * detailed-status XML. Create builds the device, then its properties, then its 2D channels, then
 * the submodule objects; each submodule subscribes to the four preflight events of the device that
 * created it. Each preflight handler first does this device's work on the shared run context and
 * then raises the same event for its subscribers, so run-context changes flow from parent to
 * submodules. During preflight the instrument method decides which channels are active, and result
 * channel ids that match no configured channel become unsupported channels that still produce data
 * requests. Status updates, logging, reset, data requests and end-of-data all recurse through the
 * submodule list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Xml;
using System.Diagnostics;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using Talrelor.Acquity.Common;
using System.Text.RegularExpressions;
using Talrelor.Acquity.Driver.Properties;

namespace Talrelor.Acquity.Driver
{
    /// <summary>
    /// Abstract base for one device node. The constructor only checks its arguments and hooks the
    /// parent's events; Create must run afterwards to build the DDK device, its properties,
    /// channels and submodules. Until Create succeeds, m_Device is null and the three property maps
    /// are null, and the null checks throughout tolerate that.
    /// </summary>
    internal abstract class AcquityBaseDevice: IAcquityDevice
    {

        /// <summary>
        /// CmPropertyName of the string property that receives the instrument name at creation.
        /// CreateStringProperties keeps that entry out of the returned map, so status updates and
        /// audit logging never touch it.
        /// </summary>
        private const string DeviceNameIdentifier = "DeviceName";

        /// <summary>
        /// CmPropertyName of the string property whose text UpdateDetailedStatus turns into
        /// m_DeviceState.
        /// </summary>
        private const string ModuleStateIdentifier = "ModuleState";

        /// <summary>
        /// Prepended to a property name to form the resource key for its help text; e.g.
        /// "Temperature" is looked up as "HID_Temperature".
        /// </summary>
        private const string HidPrefix = "HID_";

        private readonly AcquityDriver m_Driver;

        /// <summary>
        /// Maps each 2D channel created by this device to the configuration it was built from.
        /// Submodule channels live in the submodules' own maps, so lookups here fail for them and
        /// the loops below skip them. The field starts as an empty map, so the channel getters work
        /// even if CreateChannelDevices never ran.
        /// </summary>
        private Dictionary<IAcquityChannel, ChannelConfig> m_ChannelsChanCfgDictionary = new Dictionary<IAcquityChannel, ChannelConfig>();

        private readonly DeviceConfig m_Configuration;

        /// <summary>
        /// Holds the enum's default value until UpdateDetailedStatus or ResetProperties assigns it.
        /// </summary>
        private AcquitySystemState m_DeviceState;       

        /// <summary>
        /// Keyed by configuration entry, valued by the DDK property built from it. It stays null
        /// when the configuration has no string list or Create did not get as far as properties.
        /// </summary>
        private Dictionary<StringProperty, IStringProperty> m_StringProperties;

        /// <summary>
        /// Numeric counterpart of m_StringProperties; values published here are already multiplied
        /// by each entry's SignalFactor.
        /// </summary>
        private Dictionary<NumericProperty, IDoubleProperty> m_NumericProperties;

        /// <summary>
        /// Booleans are held as int properties restricted to 0 and 1.
        /// </summary>
        private Dictionary<BooleanProperty, IIntProperty> m_BooleanProperties;
        
        /// <summary>
        /// Null when the configuration has no ModuleState string property, in which case the device
        /// state always becomes NoCommunication.
        /// </summary>
        private IStringProperty m_StateProperty;

        /// <summary>
        /// The DDK device; null until Create succeeds with a valid instrument name.
        /// </summary>
        private IDevice m_Device;

        private IDDK m_CmDdk;

        /// <summary>
        /// Null when its construction threw; every method that needs it checks for null first.
        /// </summary>
        private readonly MethodHelper m_MethodHelper;

        private readonly ResourceManager m_ResourceManager;

        /// <summary>
        /// Static, so one helper serves every instance. Each constructor replaces it, and
        /// GetXmlHelper recreates it lazily if it is still null.
        /// </summary>
        private static XmlHelper s_XmlHelper;

        /// <summary>
        /// Null when the configuration lists no submodules; otherwise CreateSubModules fills it in
        /// configuration order.
        /// </summary>
        private List<AcquityBaseDevice> m_SubModules;

        /// <summary>
        /// Channels built during transfer-to-run for result channel ids that matched no configured
        /// channel. The list is cleared at the start of every transfer and is included in data
        /// requests.
        /// </summary>
        private readonly List<IAcquityChannel> m_UnsupportedChannels;

        private bool m_IsDisposed;

        /// <summary>
        /// For submodules this is the device that created them; the four preflight handlers are
        /// subscribed to its events.
        /// </summary>
        private IAcquityDevice m_ParentDevice;

        /// <summary>
        /// Backing delegates for the explicit IAcquityDevice events. Submodules subscribe here, and
        /// the matching On… handler raises the delegate after this device has done its own work.
        /// </summary>
        private PreflightEventHandler m_DeviceOnPreflightEnd;

        private PreflightEventHandler m_DeviceOnTfPfToRun;

        private SamplePreflightEventHandler m_DeviceOnBatchPfSample;

        private PreflightEventHandler m_DeviceOnExecuteSemanticCheck;

        /// <summary>
        /// Null arguments throw before anything is stored. All other failures in the constructor
        /// are absorbed, so a device always ends up subscribed to its parent.
        /// </summary>
        protected AcquityBaseDevice(AcquityDriver driver, DeviceConfig config, IAcquityDevice parentDev)
        {
            if (driver == null)
                throw new ArgumentNullException("driver");

            if (config == null)
                throw new ArgumentNullException("config");

            if (parentDev == null)
                throw new ArgumentNullException("parentDev");

            m_Driver = driver;
            m_UnsupportedChannels = new List<IAcquityChannel>(10);
            // A failure while building the method helper is only written to the audit trail.
            // m_MethodHelper then stays null, and the preflight parsing methods return early.
            try
            {
                m_MethodHelper = new MethodHelper();
            }
            catch (Exception exp)
            {
                m_Driver.PrintToAuditTrail(AuditLevel.Critical, string.Format(CultureInfo.CurrentCulture, "Acquity BaseDevice log -> Exception during creation of method helper. Exp: {0}{1}{2}",
                    new object[] { exp.Message, Environment.NewLine, exp.StackTrace }));
            }

            m_Configuration = config;
            m_ResourceManager = Resources.ResourceManager;
            // Replaces the shared static helper for every instance, not just this one.
            s_XmlHelper = new XmlHelper();
            m_ParentDevice = parentDev;

            // Subscribing here makes this device handle each preflight step after the parent's own
            // handler has updated the run context. Dispose removes exactly these four
            // subscriptions.
            m_ParentDevice.AcquityOnPreflightEnd += OnPreflightEnd;
            m_ParentDevice.AcquityOnBatchPreflightSample += OnBatchPreflightSample;
            m_ParentDevice.AcquityOnTansferPfToRun += OnTransferPreflightToRun;
            m_ParentDevice.AcquityOnExecuteSemanticCheck += OnExecuteSematicChecks;
        }                

        /// <summary>
        /// Builds one device per non-null submodule config and picks the concrete type from
        /// DeviceType; any other type falls back to AcquityGenericDevice. mainDev becomes each
        /// submodule's parent, so the submodule hooks mainDev's events. Sampler and detector
        /// configs go through an "as" cast, so a config of the wrong class arrives as null.
        /// </summary>
        private void CreateSubModules(IAcquityDevice mainDev, AcquityDriver driver)
        {
            if (m_Configuration.SubModules != null)
            {
                m_SubModules = new List<AcquityBaseDevice>();
                foreach (DeviceConfig subDev in m_Configuration.SubModules)
                {
                    if (subDev != null)
                    {
                        switch (subDev.DeviceType)
                        {
                            case AcquityDeviceType.Sampler:
                                m_SubModules.Add(new AcquitySamplerDevice(driver, mainDev, subDev as SamplerConfig));
                                break;

                            case AcquityDeviceType.Pump:
                                m_SubModules.Add(new AcquityPumpDevice(driver, mainDev, subDev));
                                break;

                            case AcquityDeviceType.Detector:
                                m_SubModules.Add(new AcquityDetectorDevice(driver, mainDev, subDev as DetectorConfig));
                                break;

                            case AcquityDeviceType.ColumnManager:
                                m_SubModules.Add(new AcquityColumnManagerDevice(driver, mainDev, subDev));
                                break;

                            default:
                                m_SubModules.Add(new AcquityGenericDevice(driver, mainDev, subDev));
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the DDK first, then validates the instrument name. On a name error nothing else
        /// happens and m_Device stays null, so properties, channels and submodules are all absent.
        /// The order matters: properties and channels need m_Device, and submodules are built last
        /// so they can take this device as their parent.
        /// </summary>
        protected virtual void Create(IDDK cmDdk, IDevice parentDevice, string helpText)
        {
            m_CmDdk = cmDdk;
            if (m_CmDdk == null)
                return;            

            var errorMessage = ValidateName(m_Configuration.InstrumentName);
            if (errorMessage == null)
            {
                // A null help text becomes empty before it is handed to the DDK.
                if (string.IsNullOrEmpty(helpText))
                    helpText = string.Empty;

                m_Device = m_CmDdk.CreateDevice(m_Configuration.InstrumentName, helpText);
                // Ownership is set only when a parent DDK device was given; without one the new
                // device has no owner.
                if (m_Device != null && parentDevice != null)
                {
                    m_Device.SetOwner(parentDevice);
                }

                // Properties come before channels because CreateDefaultProperties also sets
                // m_StateProperty, which UpdateDetailedStatus relies on.
                CreateDefaultProperties();

                CreateChannelDevices();

                CreateSubModules(this, m_Driver);
            }
        }

        /// <summary>
        /// Seeds property values from a configuration XML node. It reuses the path-based status
        /// update, so channels and submodules are seeded too.
        /// </summary>
        internal void InitStandardProperties(XmlNode talrelorConfigNode)
        {
            if (m_Configuration == null || talrelorConfigNode == null)
                return;

            UpdateProperties(talrelorConfigNode);
        }

        /// <summary>
        /// Builds a map for each of the three property kinds that has a list in the configuration;
        /// a missing list leaves that map null. The standard-name array is fetched once and shared
        /// by all three builders.
        /// </summary>
        private void CreateDefaultProperties()
        {
            if (m_CmDdk == null || m_Device == null)
                return;

            var standProps = GetNamesOfStandardProperties();

            if (m_Configuration != null && m_Configuration.StringProperties != null)
            {
                m_StringProperties = CreateStringProperties(standProps, 
                                        m_Configuration.StringProperties, m_CmDdk, m_Device);                  
                // Looked up right after the string properties exist. A configuration without a
                // ModuleState entry leaves m_StateProperty null, and the device then reports
                // NoCommunication.
                m_StateProperty = GetStringPropertyByName(ModuleStateIdentifier);

                var devNameProp = GetStringPropertyByName(DeviceNameIdentifier);
                if (devNameProp != null)
                    devNameProp.Update( m_Configuration.InstrumentName);
            }

            if (m_Configuration != null && m_Configuration.NumericProperties != null)
            {
                m_NumericProperties = CreateNumericProperties(standProps, 
                                        m_Configuration.NumericProperties, m_CmDdk, m_Device);
            }

            if (m_Configuration != null && m_Configuration.BooleanProperties != null)
            {
                m_BooleanProperties = CreateBooleanProperties(standProps, 
                                        m_Configuration.BooleanProperties, m_CmDdk, m_Device);
            }
        }

        /// <summary>
        /// Creates the properties of a configuration list (string, numeric or boolean) on the device.
        /// </summary>
        internal static Dictionary<TConfig, TProperty> CreateDefaultProperties<TConfig, TProperty>(IList<TConfig> properties, IDDK ddk, IDevice dev)
            where TConfig : AcquityProperty where TProperty : class, IProperty
        {
            // Dispatches on TConfig. StringProperty and NumericProperty go to their own builders,
            // and every other type is cast to a BooleanProperty list. The final "as" yields null
            // when TProperty does not match the builder's value type (e.g. StringProperty paired
            // with IDoubleProperty) or when the builder itself returned null.
            var standProps = GetNamesOfStandardProperties();
            object created = typeof(TConfig) == typeof(StringProperty) ? CreateStringProperties(standProps, (IList<StringProperty>)properties, ddk, dev)
                : typeof(TConfig) == typeof(NumericProperty) ? CreateNumericProperties(standProps, (IList<NumericProperty>)properties, ddk, dev)
                : CreateBooleanProperties(standProps, (IList<BooleanProperty>)properties, ddk, dev);
            return created as Dictionary<TConfig, TProperty>;
        }

        /// <summary>
        /// Returns null if any argument is null; otherwise it returns a map, possibly empty. An
        /// entry whose name is a StandardPropertyID name becomes a standard property; any other
        /// entry becomes a custom property with help text from resources. Every property is made
        /// read-only, audited at Aqua level and given the configured value.
        /// </summary>
        private static Dictionary<StringProperty, IStringProperty> CreateStringProperties(
                                        string[] namesOfStandProps, 
                                        IList<StringProperty> stringProperties, IDDK ddk, IDevice dev)
        {            
            if (stringProperties != null && ddk != null && dev != null)
            {
                var retDictionary = new Dictionary<StringProperty, IStringProperty>(stringProperties.Count);
                // One string type with capacity 50 is created once and shared by every string
                // property of this device.
                var typeString = ddk.CreateString(50);
                foreach (var strProp in stringProperties)
                {
                    try
                    {
                        if (strProp == null)
                            continue;

                        StandardPropertyID standardPropId;
                        var isStandardProp = CheckForStandardProperty(namesOfStandProps, strProp.CmPropertyName, out standardPropId);
                        var property = (isStandardProp) ? dev.CreateStandardProperty(standardPropId, typeString) : 
                                         dev.CreateProperty(strProp.CmPropertyName, GetResourceString(strProp.CmPropertyName), typeString);

                        if (property != null)
                        {
                            property.AuditLevel = AuditLevel.Aqua;
                            property.Writeable = false;
                            property.Update(strProp.Value);

                            // When a second entry equals one already added, its device property is
                            // still created and set, but only the first one is tracked for updates
                            // and logging.
                            if (!retDictionary.ContainsKey(strProp) && strProp.CmPropertyName != DeviceNameIdentifier)
                            {
                                retDictionary.Add(strProp, property);
                            }
                        }
                    }
                    catch (ArgumentException exp)
                    {
                        // Only ArgumentException is caught per entry, so a bad name skips that
                        // entry and the loop goes on; any other exception leaves the method.
                        Trace.WriteLine(string.Format("Failed to create property {0} due to: {1}", 
                                            strProp.CmPropertyName, exp.Message));
                    }
                }

                return retDictionary;
            }

            return null;
        }

        /// <summary>
        /// Each numeric entry gets its own double type carrying its range, digit count and unit.
        /// The initial value is Value times SignalFactor; e.g. Value 2.5 with SignalFactor 1000 is
        /// published as 2500.
        /// </summary>
        private static Dictionary<NumericProperty, IDoubleProperty> CreateNumericProperties(string[] namesOfStandProps,
                                        IList<NumericProperty> numericProperties, IDDK ddk, IDevice dev)
        {
            if (numericProperties != null && ddk != null && dev != null)
            {
                var retDictionary = new Dictionary<NumericProperty, IDoubleProperty>(numericProperties.Count);
                foreach (var dblProp in numericProperties)
                {
                    if (dblProp != null)
                    {
                        try
                        {
                            var typeDouble = ddk.CreateDouble(dblProp.MinVal, dblProp.MaxVal, dblProp.Digits);
                            typeDouble.Unit = dblProp.Unit;                            

                            StandardPropertyID standardPropId;
                            var isStandardProp = CheckForStandardProperty(namesOfStandProps, dblProp.CmPropertyName, out standardPropId);
                            var property = (isStandardProp) ? dev.CreateStandardProperty(standardPropId, typeDouble) :
                                dev.CreateProperty(dblProp.CmPropertyName, GetResourceString(dblProp.CmPropertyName), typeDouble);

                            if (property != null)
                            {
                                property.AuditLevel = AuditLevel.Aqua;
                                property.Writeable = false;
                                property.Update(dblProp.Value * dblProp.SignalFactor);

                                if (!retDictionary.ContainsKey(dblProp))
                                {
                                    retDictionary.Add(dblProp, property);
                                }
                            }
                        }
                        catch (ArgumentException exp)
                        {
                            Trace.WriteLine(string.Format("Failed to create property {0} due to: {1}",
                                            dblProp.CmPropertyName, exp.Message));
                        }
                    }
                }
                return retDictionary;
            }

            return null;
        }

        /// <summary>
        /// Booleans become int properties limited to 0..1 with named values. E.g. Values
        /// ["Off","On"] name 0 "Off" and 1 "On"; a third item is ignored, and a single item names
        /// only 0. A true Value is published as 1.
        /// </summary>
        private static Dictionary<BooleanProperty, IIntProperty> CreateBooleanProperties(string[] namesOfStandProps,
                                        IList<BooleanProperty> booleanProperties, IDDK ddk, IDevice dev)
        {
            if (booleanProperties != null && ddk != null && dev != null)
            {
                var retDictionary = new Dictionary<BooleanProperty, IIntProperty>(booleanProperties.Count);
                foreach (var boolProp in booleanProperties)
                {
                    try
                    {
                        if (boolProp == null)
                            continue;

                        // The named values are attached before the property is created, so the
                        // type carries its labels from the start.
                        var typeBoolean = ddk.CreateInt(0, 1);
                        if (typeBoolean != null && boolProp.Values != null)
                        {
                            // BooleanProperty class accepts only 2 values for true false. But outsiders can attempt
                            // to change this list.
                            var size = Math.Min(2, boolProp.Values.Count);
                            for (var index = 0; index < size; index++)
                            {
                                typeBoolean.AddNamedValue(boolProp.Values[index], index);
                            }
                        }

                        StandardPropertyID standardPropId;
                        var isStandardProp = CheckForStandardProperty(namesOfStandProps, boolProp.CmPropertyName, out standardPropId); 
                        var property = (isStandardProp) ? dev.CreateStandardProperty(standardPropId, typeBoolean) :
                                            dev.CreateProperty(boolProp.CmPropertyName, GetResourceString(boolProp.CmPropertyName), typeBoolean);

                        if (property != null)
                        {
                            property.AuditLevel = AuditLevel.Aqua;
                            property.Writeable = false;
                            property.Update(boolProp.Value ? 1 : 0);

                            if (!retDictionary.ContainsKey(boolProp))
                            {
                                retDictionary.Add(boolProp, property);
                            }
                        }
                    }
                    catch (ArgumentException exp)
                    {
                        Trace.WriteLine(string.Format("Failed to create property {0} due to: {1}",
                                            boolProp.CmPropertyName, exp.Message));
                    }
                }
                return retDictionary;
            }

            return null;
        }        

        /// <summary>
        /// Creates one channel for each config entry that is non-null, carries data (its type is
        /// neither NoData nor CommandSet) and has a display name that passes ValidateName. The map
        /// is rebuilt from scratch each time.
        /// </summary>
        private void CreateChannelDevices()
        {
            if (m_Configuration == null)
                return;

            if (m_Configuration.Channels == null || m_Configuration.Channels.Count < 1)
                return;

            try
            {
                m_ChannelsChanCfgDictionary = new Dictionary<IAcquityChannel, ChannelConfig>();
                Acquity2DChannel newChan;
                foreach (var chanCfg in m_Configuration.Channels)
                {
                    if (chanCfg != null && 
                        chanCfg.Type != AcquityChannelType.NoData &&
                        chanCfg.Type != AcquityChannelType.CommandSet)
                    {
                        // ValidateName returns an error text, so null here means the name is
                        // valid.
                        var displayName = ValidateName(chanCfg.DisplayName);
                        if (displayName == null)
                        {                            
                            newChan = new Acquity2DChannel(m_Driver, chanCfg, this);
                            newChan.Create(m_CmDdk, m_Device, chanCfg.DisplayName,
                                                m_Configuration.MethodNodeIdentifier);

                            // The channel is created on the device before this check, so only its
                            // map entry depends on the key not being present already.
                            if (!m_ChannelsChanCfgDictionary.ContainsKey(newChan))
                            {
                                m_ChannelsChanCfgDictionary.Add(newChan, chanCfg);
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {               
                // Any exception ends channel creation but keeps the channels already added; the
                // exception is written to the device's audit trail.
                m_Device.AuditMessage(AuditLevel.Critical, string.Format(CultureInfo.CurrentCulture, "Acquity BaseDevice log -> Exception in create channels: {0}{1}{2}",                    
                    new object[] { exp.Message, Environment.NewLine, exp.StackTrace }));
            }
        }

        /// <summary>
        /// Pushes one status XML into the three property maps, then into every own channel, then
        /// recursively into each submodule. A map that is null or empty is skipped.
        /// </summary>
        protected void UpdateProperties(XmlNode data)
        {
            if (data == null)
                return;

            if (m_StringProperties != null && m_StringProperties.Count > 0)
            {
                UpdateStringPropertiesFromDetailedStatus(data, m_StringProperties);
            }

            if (m_NumericProperties != null && m_NumericProperties.Count > 0)
            {
                UpdateNumericPropertiesFromDetailedStatus(data, m_NumericProperties);
            }

            if (m_BooleanProperties != null && m_BooleanProperties.Count > 0)
            {
                UpdateBooleanPropertiesFromDetailedStatus(data, m_BooleanProperties);
            }            

            if (m_ChannelsChanCfgDictionary != null && m_ChannelsChanCfgDictionary.Count > 0)
            {
                foreach (KeyValuePair<IAcquityChannel, ChannelConfig> currChanInfo in m_ChannelsChanCfgDictionary)
                {
                    IAcquityChannel chan = currChanInfo.Key;
                    if (chan != null)
                    {
                        chan.UpdateChannelDetailedStatus(data);
                    }
                }
            }

            if (m_SubModules != null)
            {
                foreach (var module in m_SubModules)
                {
                    if (module != null)
                    {
                        module.UpdateProperties(data);
                    }
                }
            }
        }

        #region GetMethods

        protected IDevice GetIDevice
        {
            get { return m_Device; }
        }

        protected MethodHelper GetMethodHelper
        {
            get { return m_MethodHelper; }
        }

        /// <summary>
        /// Recreates the helper if it is still null, so static callers work even before any device
        /// has been constructed.
        /// </summary>
        internal static XmlHelper GetXmlHelper
        {
            get
            {
                if (s_XmlHelper == null)
                    s_XmlHelper = new XmlHelper();

                return s_XmlHelper;
            }
        }

        protected AcquityDriver GetDriver
        {
            get { return m_Driver; }
        }

        /// <summary>
        /// Lists own channels first, then each submodule's list (which already includes that
        /// submodule's submodules), depth-first in configuration order. E.g. own channels A and B
        /// plus a submodule with C gives [A, B, C]. A new list is returned each time, so callers
        /// may change it.
        /// </summary>
        protected List<IAcquityChannel> Get2DChannels
        {
            get
            {
                if (m_SubModules == null || m_SubModules.Count == 0)
                    return new List<IAcquityChannel>(m_ChannelsChanCfgDictionary.Keys);

                var ret = new List<IAcquityChannel>(m_ChannelsChanCfgDictionary.Keys);
                foreach (var subModule in m_SubModules)
                {
                    var listOfChanOfSubMod = subModule.Get2DChannels;
                    if (listOfChanOfSubMod != null)
                        ret.AddRange(listOfChanOfSubMod);
                }

                return ret;
            }
        }

        /// <summary>
        /// Built the same way as Get2DChannels, and a dictionary's Keys and Values enumerate in
        /// matching order, so position i here belongs to channel i there.
        /// </summary>
        protected List<ChannelConfig> Get2DChannelConfigurations
        {
            get
            {                
                if (m_SubModules == null || m_SubModules.Count == 0)
                    return new List<ChannelConfig>(m_ChannelsChanCfgDictionary.Values);

                var ret = new List<ChannelConfig>(m_ChannelsChanCfgDictionary.Values);
                foreach (var subModule in m_SubModules)
                {
                    var listOfChanOfSubMod = subModule.Get2DChannelConfigurations;
                    if (listOfChanOfSubMod != null)
                        ret.AddRange(listOfChanOfSubMod);
                }

                return ret;
            }
        }

        protected string GetInstrumentName
        {
            get
            {
                // The constructor rejects a null configuration, so this branch only guards against
                // misuse.
                if (m_Configuration == null)
                    return string.Empty;

                return m_Configuration.InstrumentName;
            }
        }

        #endregion

        #region chromeleon events

        /// <summary>
        /// Only relays the semantic-check event to subscribed submodules; this base class runs no
        /// check of its own.
        /// </summary>
        protected virtual void OnExecuteSematicChecks(PreflightEventArgs args)
        {
            if (m_DeviceOnExecuteSemanticCheck != null)
            {
                m_DeviceOnExecuteSemanticCheck(args);
            }
        }

        /// <summary>
        /// For sample runs in a ready check or pre-execution check, records the channels the
        /// instrument method activates into the run context. It writes the context back and then
        /// raises the event for submodules, which see this device's additions. Calls without a run
        /// context or custom data stop early and are not forwarded.
        /// </summary>
        protected virtual void OnPreflightEnd(PreflightEventArgs args)
        {
            if (m_Configuration != null)
                DumpWithTime("OnPreflightEnd called for device {0}", m_Configuration.InstrumentName);

            if (args == null || args.RunContext == null || args.RunContext.CustomData == null)
                return;

            // Only an AcquityRunContextInfo triggers channel parsing; other custom data passes
            // straight to the write-back below.
            var rc = args.RunContext.CustomData as AcquityRunContextInfo;
            if (rc != null)
            {
                if (rc.IsReadyCheck || rc.IsPreExecCheck)
                {
                    if (args.RunContext.IsSample)
                        ParseTalrelorMethodForActive2DChannels(ref rc);
                }
            }

            args.RunContext.CustomData = rc;

            if (m_DeviceOnPreflightEnd != null)
            {
                m_DeviceOnPreflightEnd(args);
            }
        }

        /// <summary>
        /// Begins by dropping the unsupported channels left from the previous run. If the
        /// instrument method blob is missing on a non-manual run outside demo mode, the error is
        /// audited and the event is not forwarded. Manual runs and demo mode go on without the
        /// method.
        /// </summary>
        protected virtual void OnTransferPreflightToRun(PreflightEventArgs args)
        {
            m_UnsupportedChannels.Clear();

            if (m_Configuration != null)
                DumpWithTime("OnTransferPreflightToRun called for device {0}", m_Configuration.InstrumentName);

            if (args == null || args.RunContext == null || args.RunContext.CustomData == null)
                return;

            var rc = args.RunContext.CustomData as AcquityRunContextInfo;
            if (rc != null)
            {
#region Check for availability of talrelor method state if ready
                // check whether the entire method is available
                string outputString;
                // When no method is found, outputString carries the message that is audited.
                var talrelorMethod = rc.GetMethodFromBlobData(Defines.SStr3RdPartyDataKey, out outputString);
                if (talrelorMethod == null && !args.RunContext.IsManual && m_Driver != null && !m_Driver.IsDemoModeActive())
                {
                    m_Device.AuditMessage(AuditLevel.Error, outputString);
                    return;
                }
#endregion

                if (args.RunContext.IsSample && rc.IsPreExecCheck)
                {
                    // Non-empty active-channel XML outside demo mode leads to result parsing and a
                    // property refresh from the method document. Demo mode always takes the header
                    // path instead, even when XML exists. With no XML and no demo mode, neither
                    // branch runs.
                    if (!(String.IsNullOrEmpty(rc.ActiveChannelsXml) || m_Driver.IsDemoModeActive()))
                    {
                        // Parsing runs before the property update so the channels are activated
                        // and carry their result ids first.
                        ParseActive2DChannelsResults(ref rc);
                        UpdateChannelProperties(rc.TalrelorMethodDoc);
                    }
                    else if (m_Driver.IsDemoModeActive())
                    {
                        var headerList = m_Driver.ReadDemoHeaderData();
                        if (headerList != null)
                            UpdateChannelProperties(headerList);
                    }
                }
            }

            args.RunContext.CustomData = rc;

            if (m_DeviceOnTfPfToRun != null)
            {
                m_DeviceOnTfPfToRun(args);
            }
        }

        protected virtual void OnBatchPreflightSample(SamplePreflightEventArgs args)
        {   
            if (m_DeviceOnBatchPfSample != null)
            {
                m_DeviceOnBatchPfSample(args);
            }
        }

        /// <summary>
        /// Pairs channels with the extracted channel infos by position: channel i receives info i,
        /// and surplus channels are left untouched. E.g. three channels and two infos update only
        /// the first two. Submodules then repeat the pairing with their own configuration, whether
        /// or not this device had any channels.
        /// </summary>
        private void UpdateChannelProperties(XmlNode talrelorMethod)
        {                        
            // This only updates properties of 2D channel.

            var channels = Get2DChannels;

            if (channels != null && channels.Count > 0 && 
                m_MethodHelper != null && talrelorMethod != null)
            {
                var channelList = m_MethodHelper.Extract2DChannelInfos(talrelorMethod, m_Configuration);
                if (channelList != null)
                {
                    for (var i = 0; i < channels.Count; i++)
                    {
                        if (i < channelList.Count)
                        {
                            channels[i].UpdateChannelProperties(channelList[i]);
                        }
                    }
                }
                else if (talrelorMethod == null || talrelorMethod.ChildNodes.Count < 1)
                {
                    // Reached when extraction returned null for a method document without child
                    // nodes; the failure is only dumped.
                    DumpWithTime("Acquity base device failed to update channels from method due to empty Xml document");
                }
            } 
                       
            if (m_SubModules != null)
            {
                foreach (var submodule in m_SubModules)
                {
                    if (submodule != null)
                    {
                        submodule.UpdateChannelProperties(talrelorMethod);
                    }
                }
            }
        }

        /// <summary>
        /// For each demo header whose ChannelId starts (ordinal, case-sensitive) with the
        /// configured instrument type, updates at most one own channel. It takes the first channel
        /// in Get2DChannels order whose configured name equals the header name ignoring case or is
        /// a prefix of it; e.g. configured "Channel 1 PDA 1" matches header "Channel 1 PDA 1 600".
        /// Headers with empty fields, or any header when the instrument type is empty, are skipped.
        /// </summary>
        private void UpdateChannelProperties(IList<DemoModeChannelHeader> headerList)
        {
            var channels = Get2DChannels;
            if (channels != null && channels.Count > 0 && headerList != null)
            {                
                foreach (var headerInfo in headerList)
                {
                    if (string.IsNullOrEmpty(headerInfo.ChannelId) || string.IsNullOrEmpty(headerInfo.DisplayName) ||
                        string.IsNullOrEmpty(m_Configuration.TalrelorInstrumentType))
                        continue;

                    // EX: Search for 2996 at pda data "Channel_2996_1
                    if (!headerInfo.ChannelId.StartsWith(m_Configuration.TalrelorInstrumentType, StringComparison.Ordinal))
                        continue;

                    foreach (var iChan in channels)
                    {
                        // Submodule channels fail this lookup, so only channels created by this
                        // device can take a header.
                        if (iChan == null || !m_ChannelsChanCfgDictionary.ContainsKey(iChan) || m_ChannelsChanCfgDictionary[iChan] == null)
                            continue;
                        
                        var chanConfig = m_ChannelsChanCfgDictionary[iChan];

                        // EX: Channel can be called "Channel 1 PDA 1" in both the UI and demo mode. In this case
                        // condition1 will be true. Giving priority to an exact match, hence search for this first.
                        var condition1 = string.Compare(chanConfig.AcquityDisplayName, headerInfo.DisplayName, StringComparison.OrdinalIgnoreCase);

                        // EX: Channel can be called "Channel 1 PDA 1" in the UI mode. However this can be "Channel 1 PDA 1 600"
                        // in the demo mode -> "Channel 1 PDA 1" display name + the wavelength for which the run was done. Hence we
                        // cannot assert that the channel will be of the same name. Hence added the condition2.
                        var condition2 = headerInfo.DisplayName.StartsWith(chanConfig.AcquityDisplayName, StringComparison.OrdinalIgnoreCase);
                        if (condition1 == 0 || condition2)
                        {
                            iChan.UpdateChannelPropertiesByDemoHeaderData(headerInfo);
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region log properties

        /// <summary>
        /// Writes the current value of each tracked property whose configuration entry has
        /// NeedLogging set, then recurses into submodules.
        /// </summary>
        internal void LogPropertiesToAuditTrail()
        {
            if (m_StringProperties != null)
            {
                LogProperties<StringProperty, IStringProperty>(m_StringProperties);
            }

            if (m_NumericProperties != null)
            {
                LogProperties<NumericProperty, IDoubleProperty>(m_NumericProperties);
            }

            if (m_BooleanProperties != null)
            {
                LogProperties<BooleanProperty, IIntProperty>(m_BooleanProperties);
            }

            if (m_SubModules != null)
            {
                foreach (var submodule in m_SubModules)
                {
                    if (submodule != null)
                    {
                        submodule.LogPropertiesToAuditTrail();
                    }
                }
            }
        }

        /// <summary>
        /// Generic over the config and property types, so all three maps share one loop; entries
        /// with a null key are skipped.
        /// </summary>
        private void LogProperties<T,K>(ICollection<KeyValuePair<T,K>> propertiesToLog) 
            where T: AcquityProperty where K : IProperty
        {
            if (propertiesToLog != null && propertiesToLog.Count > 0)
            {
                foreach (var currentProperty in propertiesToLog)
                {
                    if (currentProperty.Key != null &&                        
                        currentProperty.Key.NeedLogging)
                    {
                        currentProperty.Value.LogValue();
                    }
                }
            }
        }

        #endregion        

        #region internal methods

        internal AcquitySystemState GetDeviceState
        {
            get { return m_DeviceState; }
        }

        /// <summary>
        /// Builds requests from Get2DChannels (own and submodule channels), then from unsupported
        /// channels, then from each submodule's own call. Returns null only when there are no
        /// channels and no submodules; otherwise it returns a list, possibly empty. Channels whose
        /// request is null are left out.
        /// </summary>
        internal virtual ICollection<AcquityRequest> CreateChannelDataRequests()
        {            
            var channels = Get2DChannels;
            if (channels == null || channels.Count == 0)
            {
                if (m_SubModules == null)
                    return null;
            }

            var retList = new List<AcquityRequest>();
            foreach (var channel in channels)
            {
                if (channel != null)
                {
                    var request = channel.CreateGetChannelDataRequest();
                    if (request != null)
                        retList.Add(request);
                }
            }

            if (m_UnsupportedChannels != null && m_UnsupportedChannels.Count > 0)
            {
                foreach (var unsupportedChannel in m_UnsupportedChannels)
                {
                    if (unsupportedChannel != null)
                    {
                        var request = unsupportedChannel.CreateGetChannelDataRequest();
                        if (request != null)
                            retList.Add(request);
                    } 
                }
            }
            
            if (m_SubModules != null)
            {
                foreach (var subMod in m_SubModules)
                {
                    if (subMod != null)
                        retList.AddRange(subMod.CreateChannelDataRequests());
                }
            }

            return retList;
        }

        /// <summary>
        /// Returns null for a valid name, otherwise the resource text for the first rule it breaks,
        /// checked in order: empty, bad characters, too long. E.g. "Pump_1" passes, "1Pump" fails
        /// on the leading digit, "My Pump" fails on the space, and a 25-letter name fails on
        /// length.
        /// </summary>
        private string ValidateName(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                // "Empty name invalid"
                return Resources.ERR_EmptyName;
            }

            // The pattern matches either a leading digit or any character outside ASCII letters,
            // digits, underscore and percent; any match makes the name invalid.
            var nameRgx = new Regex("^\\d|[^a-zA-Z0-9_%]");
            if (nameRgx.Match(name).Success)
            {
                // "Name contains invalid characters or begins with a number"
                return Resources.ERR_InvalidDeviceName;
            }

            // According to chromeleon, maximum length is 24 characters.
            if (name.Length > 24)
            {
                return Resources.ERR_DeviceNameTooLong;
            }
            
            return null;
        }

        /// <summary>
        /// Looks up help text under the HID_-prefixed key. ResourceManager.GetString returns null
        /// when the key does not exist; only an exception produces the empty string.
        /// </summary>
        private static string GetResourceString(string identifier)
        {
            if (Resources.ResourceManager != null)
            {
                try
                {
                    return Resources.ResourceManager.GetString(HidPrefix + identifier);
                }
                catch (Exception exp)
                {
                    Trace.WriteLine(string.Format("AcquitBaseDevice resource manager exp. Details: {0}. {1}", exp.Message, exp.StackTrace));
                }
            }            

            return String.Empty;
        }

        /// <summary>
        /// Scans linearly for the first tracked string property whose CmPropertyName equals name
        /// exactly (case-sensitive). An empty name, an empty map or no match yields null.
        /// </summary>
        protected IStringProperty GetStringPropertyByName(string name)
        {
            if (String.IsNullOrEmpty(name))
                return null;

            if (m_StringProperties == null || m_StringProperties.Count == 0)
                return null;

            var keyList = m_StringProperties.Keys;
            if (keyList == null)
                return null;

            foreach (var key in keyList)
            {
                if (key != null && (key.CmPropertyName == name && m_StringProperties.ContainsKey(key)))
                {
                    return m_StringProperties[key];
                }
            }

            return null;
        }

        /// <summary>
        /// The out value gets a placeholder first because an out parameter must be assigned on
        /// every path; callers use it only when the method returns true. The names array is only
        /// checked for null. The decision rests on Enum.IsDefined, which is case-sensitive, so
        /// "analyticalflowrate" is not treated as standard even though the ignore-case Parse would
        /// accept it.
        /// </summary>
        private static bool CheckForStandardProperty(string[] names, string newPropName, out StandardPropertyID id)
        {
            id = StandardPropertyID.AnalyticalFlowRate;

            if (string.IsNullOrEmpty(newPropName))
                return false;

            if (names == null)
                return false;

            try
            {
                if (Enum.IsDefined(typeof(StandardPropertyID), newPropName))
                {
                    id = (StandardPropertyID)Enum.Parse(typeof(StandardPropertyID),
                                                    newPropName, true);
                    return true;
                }
            }
            catch (InvalidCastException exp)
            {
                Trace.WriteLine(AuditLevel.Critical,
                    string.Format(CultureInfo.CurrentCulture,
                        "Failed to parse StandardPropertyId for value {0}. Exp: {1}{2}{3}",
                        newPropName, exp.Message, Environment.NewLine, exp.StackTrace));
            }            

            return false;
        }

        /// <summary>
        /// Refreshes this device's properties and each submodule through its own call, which also
        /// sets that submodule's state. It then derives m_DeviceState from the ModuleState text. An
        /// exception during the refresh is dumped and does not stop the state update.
        /// </summary>
        internal virtual void UpdateDetailedStatus(XmlNode detailedStatus)
        {
            if (detailedStatus == null)
                return;

            try
            {
                UpdateProperties(detailedStatus);

                if (m_SubModules != null)
                {
                    foreach (var submodule in m_SubModules)
                    {
                        if (submodule != null)
                        {
                            submodule.UpdateDetailedStatus(detailedStatus);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                DumpWithTime("Failed to update properties in Base.UpdateDetailedStatus. Exp: {0}. {1}",
                                            exp.Message, exp.StackTrace);
            }            

            // no chromeleon properties for channels. there fore update device state here.
            if (m_StateProperty != null)
            {
                // Enum.IsDefined with a string accepts exact names only, so a defined name is
                // parsed; empty text means NoCommunication; any other text, including a name in a
                // different case, gives Unknown.
                if (Enum.IsDefined(typeof(AcquitySystemState), m_StateProperty.Value))
                {
                    try
                    {
                        var convertedUnit = (AcquitySystemState)Enum.Parse(typeof(AcquitySystemState), m_StateProperty.Value);
                        m_DeviceState = convertedUnit;
                    }
                    catch (Exception exp)
                    {
                        DumpWithTime("Unknown enum value for System state in Base.UpdateDetailedStatus. Exp: {0}. {1}",
                            exp.Message, exp.StackTrace);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(m_StateProperty.Value))
                        m_DeviceState = AcquitySystemState.NoCommunication;
                    else
                        m_DeviceState = AcquitySystemState.Unknown;
                }
            }
            else
            {
                // Without a state property the device always reports NoCommunication, whatever the
                // status XML contains.
                m_DeviceState = AcquitySystemState.NoCommunication;
            }            
        }

        /// <summary>
        /// For each tracked string property, reads the text at its TalrelorPath in the status node
        /// and publishes it; a null result leaves the previous value in place.
        /// </summary>
        internal static void UpdateStringPropertiesFromDetailedStatus(XmlNode detailedStatus,
                                Dictionary<StringProperty, IStringProperty> stringProperties)
        {
            if (detailedStatus == null || stringProperties == null)
                return;

            foreach (KeyValuePair<StringProperty, IStringProperty> iAcquityProperty in
                                stringProperties)
            {
                if (iAcquityProperty.Key == null) continue;

                var updatedStr = GetXmlHelper.GetStringValueFromNode(detailedStatus,
                    iAcquityProperty.Key.TalrelorPath);
                    
                if (updatedStr != null)
                {
                    iAcquityProperty.Value.Update(updatedStr);
                }
            }
        }


        /// <summary>
        /// Reads the text at each path, converts it to double and scales it by SignalFactor; e.g.
        /// "1.5" with factor 1000 gives 1500. Text that does not convert leaves the property
        /// unchanged.
        /// </summary>
        internal static void UpdateNumericPropertiesFromDetailedStatus(XmlNode detailedStatus,
                                Dictionary<NumericProperty, IDoubleProperty> doubleProperties)
        {
            if (detailedStatus == null || doubleProperties == null)
                return;

            foreach (KeyValuePair<NumericProperty, IDoubleProperty> iDoubleProperty in
                                                                            doubleProperties)
            {
                if (iDoubleProperty.Key == null)
                    continue;

                var convertedDouble = ConversionHelper.ConvertStrToDouble(
                    GetXmlHelper.GetStringValueFromNode(detailedStatus, iDoubleProperty.Key.TalrelorPath));

                if (convertedDouble == null) continue;

                // Comparing against the float limits catches overflow: a product of 1e40, or
                // positive infinity, is published as Defines.MaxDoubleVal, and negative infinity
                // as Defines.MinDoubleVal.
                var retVal = convertedDouble.Value * iDoubleProperty.Key.SignalFactor;

                //Check to see if signal value is in range of the instrument specified 
                //digits, if the check is not done the driver will throw an arg exception
                if (retVal <= float.MinValue)
                {
                    retVal = Defines.MinDoubleVal;
                }
                else if (retVal >= float.MaxValue)
                {
                    retVal = Defines.MaxDoubleVal;
                }
                else if (double.IsNaN(retVal))
                {
                    // warning
                    Trace.WriteLine(string.Format(
                        "Update double property result in NaN. Name: {0} ", iDoubleProperty.Key.CmPropertyName));
                    // NaN fails both range comparisons and reaches this branch, so the property
                    // keeps its old value.
                    continue;
                }

                iDoubleProperty.Value.Update(retVal);
            }
        }

        /// <summary>
        /// Converts the text at each path to a boolean and publishes 1 or 0; text that does not
        /// convert leaves the value unchanged.
        /// </summary>
        internal static void UpdateBooleanPropertiesFromDetailedStatus(XmlNode detailedStatus,
                                Dictionary<BooleanProperty, IIntProperty> booleanProperties)
        {
            if (detailedStatus == null || booleanProperties == null)
                return;

            foreach (KeyValuePair<BooleanProperty, IIntProperty> iBooleanProperty in booleanProperties)
            {
                if (iBooleanProperty.Key == null)
                    continue;

                var boolResult = ConversionHelper.ConvertStrToBoolean(
                    GetXmlHelper.GetStringValueFromNode(detailedStatus,
                        iBooleanProperty.Key.TalrelorPath));

                if (boolResult != null)
                {
                    iBooleanProperty.Value.Update(boolResult.Value ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Parsing the methods of active setups in the result document. This will update the runcontext
        /// information.        
        /// </summary>
        /// <param name="rcInfo"></param>
        private void ParseActive2DChannelsResults(ref AcquityRunContextInfo rcInfo)
        {            
            // There should be at least one valid 2d channel
            var channels = Get2DChannels;
            // Needs at least one channel in Get2DChannels, a method helper and a context. If the
            // context has no channel infos yet, they are interpreted from ActiveChannelsDoc; a
            // failed interpretation is dumped and ends the method.
            if (channels == null || channels.Count == 0 ||
                m_MethodHelper == null || rcInfo == null)
                return;

            // if the result document is not set, interpret from the method
            if (rcInfo.ChannelInfos == null ||
                rcInfo.ChannelInfos.Count == 0)
            {
                if (rcInfo.ActiveChannelsDoc != null)
                {
                    var channelInfo = m_MethodHelper.InterpretActiveChannelsFromMethod(rcInfo.ActiveChannelsDoc);
                    if (channelInfo == null)
                    {
                        DumpWithTime("Acquity base device failed to get channels from method. Method content: {0} ",
                            rcInfo.ActiveChannelsXml);
                        return;
                    }

                    // Storing the infos in the context means later devices that handle the same
                    // context skip this interpretation.
                    rcInfo.ChannelInfos = channelInfo;
                }
            }

            // return as no channels.
            if (rcInfo.ChannelInfos == null || rcInfo.ChannelInfos.Count == 0)
                return;

            ChannelConfig configToUpdate;
            // Only infos whose ChannelId begins with this device's instrument type are considered;
            // the others are left for devices of their own type.
            foreach (var channel in rcInfo.ChannelInfos)
            {
                if (channel == null ||
                    string.IsNullOrEmpty(channel.ChannelId) || 
                    string.IsNullOrEmpty(channel.AcquityDisplayName) ||
                    string.IsNullOrEmpty(m_Configuration.TalrelorInstrumentType))
                    continue;

                // EX: Skip pda if this is MS or vice versa. The 3D instruments should keep track
                // of the third that belongs to them
                if (!channel.ChannelId.StartsWith(m_Configuration.TalrelorInstrumentType, StringComparison.Ordinal))
                    continue;

                // Add the states corresponding to this channel.
                foreach (var iChan in channels)                
                {
                    // Submodule channels are absent from this map, so only channels created by
                    // this device can match.
                    if (iChan == null || !m_ChannelsChanCfgDictionary.ContainsKey(iChan) || 
                        m_ChannelsChanCfgDictionary[iChan] == null)
                        continue;

                    configToUpdate = m_ChannelsChanCfgDictionary[iChan];

                    // has to match. can set up the current display name in the configuration file since 
                    // that can be a different match. that check is done here.

                    // EX: Channel can be called "Channel 1 PDA 1" in both the UI and demo mode. In this case
                    // condition1 will be true. Giving priority to an exact match, hence search for this first.
                    var condition1 = string.Compare(configToUpdate.AcquityDisplayName, channel.AcquityDisplayName,
                        StringComparison.OrdinalIgnoreCase);

                    // EX: Channel can be called "Channel 1 PDA 1" in the UI mode. However this can be "Channel 1 PDA 1 600"
                    // in the demo mode -> "Channel 1 PDA 1" display name + the wavelength for which the run was done. Hence we
                    // cannot assert that the channel will be of the same name. Hence added the condition2.
                    // ensure that the channel is active first.
                    var condition2 = channel.AcquityDisplayName.StartsWith(configToUpdate.AcquityDisplayName, StringComparison.OrdinalIgnoreCase);
                    // Because && binds tighter than ||, an exact match ignoring case is enough on
                    // its own. A prefix match also needs the method to report the configured
                    // channel as active.
                    if ((condition1 == 0 || 
                                condition2 &&
                                m_MethodHelper.IsChannelActive(rcInfo.TalrelorMethodDoc,
                                            m_Configuration, configToUpdate)) )
                    {
                        // The first matching channel takes the info's id; the break means each
                        // info activates at most one channel.
                        iChan.ActivateAndUpdateChannelId(channel);

                        // channel ids can be repeated when we have multiple CH_UV1_1...
                        // therefore the isHandled flag helps identify whether this entry is handled.
                        channel.IsHandled = true;
                        break;                        
                    }
                }

                // Handle case if the channelid is present in results but not listed in the driver
                // Add an unsupported channel. Things like updating will not be supported. But the
                // client might need the channelId to get raw data.
                if (!channel.IsHandled)
                {
                    // Using a summary channel to handle this which does not have a corresponding
                    // acquity display name. There should be none with a valid acquity display 
                    // name but not with any corresponding state property. This will not be
                    // countered as the precreate check ensures that every method state has a 
                    // corresponding acquity state property in the acquity UI.
                    var unSpChan = new AcquityUnsupportedChannel(m_Driver);
                    // Unmatched infos become unsupported channels carrying the result's id, so
                    // CreateChannelDataRequests still asks for their data. An info already flagged
                    // IsHandled when the loop reached it is not added here.
                    unSpChan.ActivateAndUpdateChannelId(channel);                    
                    m_UnsupportedChannels.Add(unSpChan);                    
                }
            }
        }

        
        /// <summary>
        /// Adds to the run context each own channel whose configuration the method helper reports
        /// active in the method document. Submodule channels fail the map lookup and are left to
        /// the submodules' own handlers. The ref parameter is used, but only the object's state
        /// changes.
        /// </summary>
        protected virtual void ParseTalrelorMethodForActive2DChannels(ref AcquityRunContextInfo runContext)
        {
            var channels = Get2DChannels;
            if (channels == null || channels.Count == 0 || m_MethodHelper == null)
                return;

            if (m_Configuration == null || 
                m_Configuration.Channels == null ||
                m_Configuration.Channels.Count == 0 || runContext == null)
                return;

            // Add the states corresponding to this channel.
            var addToRetList = false;
            foreach (var iChan in channels)
            {
                if (iChan != null && m_ChannelsChanCfgDictionary.ContainsKey(iChan))
                {
                    addToRetList = m_MethodHelper.IsChannelActive(runContext.TalrelorMethodDoc,
                        m_Configuration, m_ChannelsChanCfgDictionary[iChan]);

                    if (addToRetList)
                        runContext.AddActiveChannel(iChan);
                }
            }
        }

        #endregion

        #region internal helpers

        /// <summary>
        /// Clears the state text and sets NoCommunication here and in every submodule. An empty
        /// state text also maps to NoCommunication in the next UpdateDetailedStatus unless new
        /// status text replaces it.
        /// </summary>
        internal void ResetProperties()
        {
            if (m_StateProperty != null)
            {
                m_StateProperty.Update(string.Empty);
            }
            m_DeviceState = AcquitySystemState.NoCommunication;

            if (m_SubModules != null)
            {
                foreach (var submodule in m_SubModules)
                {
                    if (submodule != null)
                    {
                        submodule.ResetProperties();
                    }
                }
            }            
        }        

        /// <summary>
        /// Does nothing before Create has produced a DDK device.
        /// </summary>
        internal void DumpAuditMessage(AuditLevel level, string msg)
        {
            if (m_Device != null)
            {
                m_Device.AuditMessage(level, msg);
            }
        }

        /// <summary>
        /// Forwards to the driver and is silent when there is none.
        /// </summary>
        protected void DumpWithTime(string s, params object[] paras)
        {
            if (m_Driver != null)
            {
                m_Driver.DumpWithTime(s, paras);
            }
        }

        #endregion

        #region private helpers

        /// <summary>
        /// Returns the StandardPropertyID names; the property builders receive this array but only
        /// check it for null.
        /// </summary>
        private static string[] GetNamesOfStandardProperties()
        {
            var standNamesArr = Enum.GetNames(typeof(StandardPropertyID));
            return standNamesArr;
        }

        #endregion

        #region virtual functions

        /// <summary>
        /// Returns true as soon as any channel in Get2DChannels, or any submodule's own check,
        /// reports demo acquisition.
        /// </summary>
        internal virtual bool IsChannelAcquiringInDemoMode()
        {
            var channels = Get2DChannels;
            if (channels != null)
            {
                foreach (var channel in channels)
                {
                    if (channel.IsChannelAcquiringDemoMode)
                        return true;
                }
            }

            if (m_SubModules != null)
            {
                foreach (var subModule in m_SubModules)
                {
                    if (subModule.IsChannelAcquiringInDemoMode())
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Signals end of data to every channel in Get2DChannels, then asks each submodule to do
        /// the same.
        /// </summary>
        internal virtual void SendNoMoreDataToAllChannels()
        {
            var channels = Get2DChannels;
            if (channels != null)
            {
                foreach (var channel in channels)
                {
                    if (channel != null)
                        channel.SendNoMoreData();
                }
            }

            if (m_SubModules != null)
            {
                foreach (var subModule in m_SubModules)
                {
                    subModule.SendNoMoreDataToAllChannels();
                }
            }
        }

        #endregion

        #region interface implementation

        /// <summary>
        /// Exposes the DDK objects stored by Create; both stay null until Create runs with a DDK.
        /// </summary>
        IDevice IAcquityDevice.CmDevice
        {
            get { return m_Device; }
        }

        IDDK IAcquityDevice.CmDdk
        {
            get { return m_CmDdk; }
        }

        /// <summary>
        /// One static lock guards subscription changes for every instance and every event. The
        /// handlers raise the delegates by reading the fields without taking it.
        /// </summary>
        private static readonly object LockAddRemoveEventHandler = new object();

        event PreflightEventHandler IAcquityDevice.AcquityOnPreflightEnd
        {
            add
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_DeviceOnPreflightEnd += value;
                }                
            }
            remove
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_DeviceOnPreflightEnd -= value;
                }                
            }
        }

        event PreflightEventHandler IAcquityDevice.AcquityOnTansferPfToRun
        {
            add
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_DeviceOnTfPfToRun += value;
                }                
            }
            remove
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_DeviceOnTfPfToRun -= value;
                }                
            }
        }

        event SamplePreflightEventHandler IAcquityDevice.AcquityOnBatchPreflightSample
        {
            add
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_DeviceOnBatchPfSample += value;
                }                
            }
            remove
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_DeviceOnBatchPfSample -= value;
                }                
            }
        }

        event PreflightEventHandler IAcquityDevice.AcquityOnExecuteSemanticCheck
        {
            add
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_DeviceOnExecuteSemanticCheck += value;
                }
            }
            remove
            {
                lock (LockAddRemoveEventHandler)
                {
                    m_DeviceOnExecuteSemanticCheck -= value;
                }
            }
        }

        /// <summary>
        /// Disposes managed state and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Only the first call does any work. With disposing true, it unsubscribes from the parent
        /// so no further preflight steps reach this device, clears the maps and the unsupported
        /// list, and disposes each submodule, which in turn unsubscribes from this device.
        /// m_IsDisposed is set in both modes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_IsDisposed)
            {
                if (disposing)
                {
                    if (m_ParentDevice != null)
                    {
                        m_ParentDevice.AcquityOnPreflightEnd -= OnPreflightEnd;
                        m_ParentDevice.AcquityOnBatchPreflightSample -= OnBatchPreflightSample;
                        m_ParentDevice.AcquityOnTansferPfToRun -= OnTransferPreflightToRun;
                        m_ParentDevice.AcquityOnExecuteSemanticCheck -= OnExecuteSematicChecks;
                    }

                    if (m_BooleanProperties != null)
                    {
                        m_BooleanProperties.Clear();
                    }

                    if (m_StringProperties != null)
                    {
                        m_StringProperties.Clear();
                    }

                    if (m_NumericProperties != null)
                    {
                        m_NumericProperties.Clear();
                    }

                    if (m_ChannelsChanCfgDictionary != null)
                    {
                        m_ChannelsChanCfgDictionary.Clear();
                    }

                    if (m_UnsupportedChannels != null)
                    {
                        m_UnsupportedChannels.Clear();
                    }

                    if (m_SubModules != null)
                    {
                        foreach (var subModule in m_SubModules)
                        {
                            subModule.Dispose();
                        }
                    }
                }

                m_IsDisposed = true;
            }
        }       
    }
}
