/*
 * Serves as the shared base for one detector channel. It builds the channel's status properties on
 * its acquisition device, tracks whether an acquisition is in progress, and turns data responses
 * into bytes that subclasses parse and forward. Create must run first: it stores the DDK, lets the
 * subclass build its device in CreateChannel, and then hooks owner and broadcast events and adds
 * properties. ActivateAndUpdateChannelId or the demo-header variant supplies the channel id, after
 * which CreateGetChannelDataRequest yields GetData requests whose responses return through
 * OnGetDataCallback. Acquisition-on, data-finished and broadcast handlers share three flags
 * guarded by one critical section, and preflight handlers validate the AcqOn/AcqOff program steps.
 */
namespace Talrelor.Acquity.Driver
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Xml;
    using Mivotor.Chromeleon.DDK;
    using Mivotor.Chromeleon.Symbols;
    using Mivotor.Chromeleon.Symbols.Extensions;
    using Unit = Mivotor.Common.PhysicalUnits.Unit;
    using UnitUtils = Mivotor.Common.PhysicalUnits;
    using Talrelor.Acquity.Common;
    using Talrelor.Acquity.Driver.Properties;

    internal abstract class AcquityChannel : IAcquityChannel
    {
        private const string ChannelXmlAttributeXmlPathPrefix = "//*[starts-with(name(),'{0}')]{1}";
        /// <summary>
        /// Accumulates raw bytes across data callbacks for the subclass parser. It is created once
        /// in the constructor and reset at transfer to run, on the listed broadcasts and on
        /// dispose.
        /// </summary>
        private readonly DataBuffer m_RawDataBuffer;
       
        private readonly AcquityDriver m_Driver;
        /// <summary>
        /// Guards m_IsChannelAcquiringInDemoMode, m_AbortHasCalled and m_OnDataFinishedWasCalled
        /// across callbacks. It is only created by Create after the Signal check passes, so the
        /// request, callback and acquisition handlers rely on Create having got that far.
        /// </summary>
        private CriticalSection m_CriticalSection;
        private IIntProperty m_ActiveProperty;     // reports 0 if channel is inactive, 1 if channel is active
        private IStringProperty m_DataTypeProperty; // reports the DataType name: "Absorbance", "Fluorescence" etc.
        private IStringProperty m_DataModeProperty; // reports the DataMode name: "Absorbance", "2-Wavelength" etc.
        private IDoubleProperty m_DataRateProperty;
        private IDoubleProperty m_ResolutionProperty;
       
        private readonly ChannelConfig m_ChannelCfg;     
        private readonly string m_DisplayName;
        private string m_InternalAcquityName;
        private IDDK m_Ddk;
        private readonly string m_HelpText;

        /// <summary>
        /// Set by an abort-type broadcast that arrives while acquiring, so that a later
        /// OnDataFinished does nothing. It is cleared again by OnAcquisitionOn.
        /// </summary>
        private bool m_AbortHasCalled;
        /// <summary>
        /// Set true by every OnAcquisitionOn regardless of operation mode. It is cleared by
        /// OnDataFinished or an abort broadcast, so it marks an acquisition in progress.
        /// </summary>
        private bool m_IsChannelAcquiringInDemoMode;
        /// <summary>
        /// True after AcqOn, so the first non-empty data packet goes to ReadPackageHeader instead
        /// of the raw buffer. It stays true until that call returns true.
        /// </summary>
        private bool m_ReadHeader;
        private readonly IAcquityDevice m_Owner;
        private string m_ChannelNameForDemoMode;
        /// <summary>
        /// Counts points forwarded in the current run and is zeroed at AcqOn. A zero count at data
        /// finished, outside demo mode, aborts the sample.
        /// </summary>
        private long m_DataPointsSendToDdk;
        private bool m_IsDisposed;
        /// <summary>
        /// Once true, OnGetDataCallback stops appending data bytes. It is cleared at transfer to
        /// run and on the abort and PreflightEnd broadcasts.
        /// </summary>
        private bool m_OnDataFinishedWasCalled;
        /// <summary>
        /// Non-localized unit name taken from the GetChannels info or chosen by
        /// UpdateConversionFactor. It is copied into the demo header as YUnit.
        /// </summary>
        private string m_TargetUnit;
        /// <summary>
        /// Unknown means no usable unit came from the channel info. When it is known, it overrides
        /// the unit passed to UpdateConversionFactor.
        /// </summary>
        private Unit m_UnitFromGetChannelsCall;
        /// <summary>
        /// Extra properties declared in the channel config, keyed by their config entry. They are
        /// refreshed from detailed status XML and are null until Create builds them.
        /// </summary>
        private Dictionary<StringProperty, IStringProperty> m_StringProperties;
        private Dictionary<NumericProperty, IDoubleProperty> m_NumericProperties;
        private Dictionary<BooleanProperty, IIntProperty> m_BooleanProperties;

        #region Public interface

        /// <summary>
        /// The subclass builds its device here and assigns AcquisitionDevice. If it leaves that
        /// null, Create returns before wiring events and adding properties.
        /// </summary>
        public abstract void CreateChannel(string channelName, IDevice parentDevice);

        /// <summary>
        /// Flags are reset and the DDK is stored before the Signal check, so even a channel without
        /// a signal keeps the DDK. Such a channel gets no critical section, no device events and no
        /// properties.
        /// </summary>
        internal void Create(IDDK cmDdk, IDevice parentDevice, string channelName, string masterDevTalrelorMethodNodeName)
        {
            this.m_AbortHasCalled = false;
            this.m_IsChannelAcquiringInDemoMode = false;
            this.m_Ddk = cmDdk;
            if (this.m_ChannelCfg.Signal == null)
            {
                return;
            }

            // default settings
            this.m_CriticalSection = new CriticalSection(true, System.Threading.EventResetMode.AutoReset);

            this.CreateChannel(channelName, parentDevice);

            // Now create additional properties of this device provided it has been created successfully.
            if (this.AcquisitionDevice == null)
            {
                return;
            }

            // Add some event handlers
            if (this.m_Owner != null)
            {
         
                // The semantic-check event is routed to the same handler as preflight end, so both
                // run ExecuteSematicChecks with pfToRun false.
                this.m_Owner.AcquityOnPreflightEnd += this.OnPreflightEnd;
                this.m_Owner.AcquityOnTansferPfToRun += this.OnTransferPfToRun;
                this.m_Owner.AcquityOnExecuteSemanticCheck += this.OnPreflightEnd;
            }

            this.AcquisitionDevice.OnBroadcast += this.OnBroadcast;

            // Only devices that also implement IAttributeDefinition receive the XPath string
            // attribute built from the method node name and the config's enabled-element path.
            var attributeDefinition = this.AcquisitionDevice as IAttributeDefinition;
            if (attributeDefinition != null)
            {
                attributeDefinition.AddString(
                    293,
                    string.Format(CultureInfo.InvariantCulture, ChannelXmlAttributeXmlPathPrefix, new object[] { masterDevTalrelorMethodNodeName, this.m_ChannelCfg.ChannelEnabledMethodElement }));
            }

            // Every channel that has a device gets Active and DataRate. DataType, DataMode and
            // Resolution are added only for refractive index and evaporative channels.
            this.CreateActiveProperty();
            this.CreateDataRateProperty();

            // Do not create these properties for CustomChannel (Unknown detector channel) because
            // the parameters are defined by the Talrelor Method per channel.

            // Other channel types also don't create DataType & Resolution properties
            if (this.m_ChannelCfg.Type == AcquityChannelType.RefractiveIndex ||
                this.m_ChannelCfg.Type == AcquityChannelType.Evaporative)
            {
                // Signal is already known to be non-null here because Create returned earlier
                // otherwise.
                if (this.m_ChannelCfg.Signal != null)
                {
                    this.CreateDataModeAndDataTypeProperties();
                    this.CreateResolutionProperty();
                }
            }
            
            // Built for every channel from its config lists; UpdateChannelDetailedStatus fills
            // them later.
            this.m_StringProperties = AcquityBaseDevice.CreateDefaultProperties<StringProperty, IStringProperty>(this.m_ChannelCfg.StringProperties, this.Ddk, this.AcquisitionDevice);
            this.m_NumericProperties = AcquityBaseDevice.CreateDefaultProperties<NumericProperty, IDoubleProperty>(this.m_ChannelCfg.NumericProperties, this.Ddk, this.AcquisitionDevice);
            this.m_BooleanProperties = AcquityBaseDevice.CreateDefaultProperties<BooleanProperty, IIntProperty>(this.m_ChannelCfg.BooleanProperties, this.Ddk, this.AcquisitionDevice);
        }
        
        /// <summary>
        /// Both properties share one DDK string type of at most 35 characters. They start empty,
        /// are read-only and are not audited. ActivateAndUpdateChannelId, UpdateChannelProperties
        /// and the demo header fill them. Without a DDK or a device they stay null, and every later
        /// update skips them.
        /// </summary>
        protected void CreateDataModeAndDataTypeProperties()
        {
            if ((this.Ddk != null) && (this.AcquisitionDevice != null))
            {
                const int MaxStringLen = 35;
                var typeStringMaxSize35 = this.Ddk.CreateString(MaxStringLen);

                this.m_DataTypeProperty = this.AcquisitionDevice.CreateProperty(
                    "DataType",
                    Resources.HID_DataType,
                    typeStringMaxSize35);
                this.m_DataTypeProperty.Update(string.Empty);
                this.m_DataTypeProperty.Writeable = false;
                this.m_DataTypeProperty.AuditLevel = AuditLevel.None;

                this.m_DataModeProperty = this.AcquisitionDevice.CreateProperty(
                    "DataMode",
                    Resources.HID_DataMode,
                    typeStringMaxSize35);
                this.m_DataModeProperty.Update(string.Empty);
                this.m_DataModeProperty.Writeable = false;
                this.m_DataModeProperty.AuditLevel = AuditLevel.None;
            }
        }

        /// <summary>
        /// Read-only double from 0 to 200 with one decimal, starting at 0. UpdateChannelProperties
        /// or the demo header sets it, and GetResolutionValue exposes it.
        /// </summary>
        protected void CreateResolutionProperty()
        {
            if ((this.Ddk != null) && (this.AcquisitionDevice != null))
            {
                const int Precision = 1;
                const double MinimumValue = 0d;
                const double MaximumValue = 200d;
                var typeDouble = this.Ddk.CreateDouble(MinimumValue, MaximumValue, Precision);
                this.m_ResolutionProperty = this.AcquisitionDevice.CreateProperty(
                    "Resolution",
                    Resources.HID_Resolution,
                    typeDouble);
                this.m_ResolutionProperty.Update(0d);
                this.m_ResolutionProperty.Writeable = false;
                this.m_ResolutionProperty.AuditLevel = AuditLevel.None;
            }
        }

        /// <summary>
        /// Same 0 to 200 range and one decimal as Resolution. It holds the SamplingRate reported by
        /// the channel info or the demo header.
        /// </summary>
        protected void CreateDataRateProperty()
        {
            if ((this.Ddk != null) && (this.AcquisitionDevice != null))
            {
                const int Precision = 1;
                const double MinimumValue = 0d;
                const double MaximumValue = 200d;
                var typeDouble = this.Ddk.CreateDouble(MinimumValue, MaximumValue, Precision);
                this.m_DataRateProperty =
                    this.AcquisitionDevice.CreateProperty("DataRate", Resources.HID_DataRate, typeDouble);
                this.m_DataRateProperty.Update(0d);
                this.m_DataRateProperty.Writeable = false;
                this.m_DataRateProperty.AuditLevel = AuditLevel.None;
            }
        }

        /// <summary>
        /// Integer restricted to 0 and 1, with named values Off and On. OnAcquisitionOn sets 1 and
        /// OnDataFinished sets 0.
        /// </summary>
        protected void CreateActiveProperty()
        {
            if ((this.Ddk != null) && (this.AcquisitionDevice != null))
            {
                var typeInt = this.Ddk.CreateInt(0, 1);
                typeInt.AddNamedValue(Defines.SStrOff, 0);
                typeInt.AddNamedValue(Defines.SStrOn, 1);
                this.m_ActiveProperty = this.AcquisitionDevice.CreateProperty(
                    "Active",
                    Resources.HID_ChannelActive,
                    typeInt);
                this.m_ActiveProperty.Writeable = false;
                this.m_ActiveProperty.Update(0);
            }
        }

        #endregion

        #region IAcquityChannel members

        public string Name
        {
            get
            {
                // Falls back to an empty string when there is no config.
                return this.m_ChannelCfg == null ? string.Empty : this.m_ChannelCfg.DisplayName;
            }
        }

        /// <summary>
        /// Takes over the channel id, data type, data rate and unit of the given channel info.
        /// </summary>
        public virtual void ActivateAndUpdateChannelId(ChannelInfo info)
        {
            // Null info clears the channel id, which makes CreateGetChannelDataRequest return null
            // outside demo mode. It also resets the conversion factor to 1 and the unit to
            // Unknown. Non-null info leaves the factor untouched.
            if (info == null)
            {
                this.m_InternalAcquityName = string.Empty;
                this.UnitConversionFactor = 1;
                this.m_UnitFromGetChannelsCall = Unit.Unknown;
                return;
            }

            if (string.IsNullOrEmpty(info.ChannelId))
            {
                // With an empty id, the demo-mode name derived earlier is kept unchanged.
                this.m_InternalAcquityName = string.Empty;
            }
            else
            {
                this.m_InternalAcquityName = info.ChannelId;
                this.m_ChannelNameForDemoMode = this.GetModifiedChannelNameForDemoMode(this.m_InternalAcquityName);
            }

            if (this.m_DataTypeProperty != null)
            {
                // DataType is formatted invariantly, so a non-string value becomes its invariant
                // text.
                this.m_DataTypeProperty.Update(string.Format(
                    CultureInfo.InvariantCulture, "{0}", info.DataType));
            }

            if (this.m_DataRateProperty != null)
            {
                this.m_DataRateProperty.Update(info.SamplingRate);
            }

            // Lamp channel  refractive index Y unit string may be empty string: ChannelId = RID -> YUnit empty !!!
            if (!string.IsNullOrEmpty(info.YUnit.Replace(" ", string.Empty)))
            {
                // Spaces are stripped only for the emptiness test; the lookup and m_TargetUnit use
                // YUnit unchanged. When YUnit is blank, the previously stored units stay in place.
                this.m_UnitFromGetChannelsCall = UnitUtils.FindForNonLocalizedName(info.YUnit);
                this.m_TargetUnit = info.YUnit;
            }
        }

        /// <summary>
        /// Updates the properties.
        /// </summary>
        public virtual void UpdateChannelProperties(ChannelProperties propertyUpdate)
        {
            // A null DataMode leaves the property unchanged. Resolution is written whenever the
            // property exists.
            if (propertyUpdate == null)
            {
                return;
            }

            if (this.m_DataModeProperty != null && propertyUpdate.DataMode != null)
            {
                this.m_DataModeProperty.Update(propertyUpdate.DataMode);
            }

            if (this.m_ResolutionProperty != null)
            {
                this.m_ResolutionProperty.Update(propertyUpdate.Resolution);
            }
        }

        /// <summary>
        /// Updates the properties.
        /// </summary>
        public virtual void UpdateChannelPropertiesByDemoHeaderData(DemoModeChannelHeader header)
        {
            // Acts only while the driver reports demo mode. The header's channel id replaces the
            // stored id, and the demo name is derived from it.
            if ((this.m_Driver != null) && this.m_Driver.IsDemoModeActive() == true)
            {
                this.m_InternalAcquityName = header.ChannelId;
                this.m_ChannelNameForDemoMode = this.GetModifiedChannelNameForDemoMode(this.m_InternalAcquityName);

                if (this.m_DataTypeProperty != null)
                {
                    this.m_DataTypeProperty.Update(header.DataType);
                }

                if (this.m_DataRateProperty != null)
                {
                    this.m_DataRateProperty.Update(header.SamplingRate);
                }

                if (this.m_DataModeProperty != null)
                {
                    this.m_DataModeProperty.Update(header.DataMode);
                }

                if (this.m_ResolutionProperty != null)
                {
                    this.m_ResolutionProperty.Update(header.Resolution);
                }

                // register this channel in the driver
                header.ChannelId = this.ChannelNameForDemoMode;
                // The header's ChannelId was just replaced with the derived demo name. The driver
                // therefore registers the channel under the same key used by demo GetData
                // requests, StartClock and UnregisterChannelForDemoRead.
                this.m_Driver.RegisterChannelForDemoRead(header);
            }
        }
        
        public virtual AcquityRequest CreateGetChannelDataRequest()
        {
            var isAcquiringInDemoMode = false;

            // If the lock is not obtained within one second, the channel is treated as not
            // acquiring.
            if (this.m_CriticalSection.EnterCriticalSection(Defines.SOneSecTimeOut))
            {
                isAcquiringInDemoMode = this.m_IsChannelAcquiringInDemoMode;
                this.m_CriticalSection.ExitCriticalSection();
            }

            // In demo mode only a channel that is acquiring gets a request, addressed by its demo
            // name. Outside demo mode any channel with a non-empty id gets one. A null result
            // means no request this cycle.
            if (this.GetDriver != null && this.GetDriver.IsDemoModeActive())
            {
                if (isAcquiringInDemoMode)
                {
                    return new AcquityRequest(Cmd.GetData, this.GetChannelNameForDemoMode, this.OnGetDataCallback, true);
                }

                return null;
            }

            if (string.IsNullOrEmpty(this.m_InternalAcquityName))
            {
                return null;
            }

            return new AcquityRequest(Cmd.GetData, this.m_InternalAcquityName, this.OnGetDataCallback, true);
        }

        public virtual CmdResponse OnGetDataCallback(AcquityResponse res)
        {
            // A missing response yields null, and nothing is processed or aborted.
            if (res == null || res.Response == null)
            {
                return null;
            }

            // A response flagged as not to be processed aborts the current sample with its error
            // text, and the response is passed back.
            if (!res.NeedToProcess)
            {
                this.AcquisitionDevice.AbortSample(res.Response.ErrMessage);
                return res.Response;
            }

            var isStillAcquiring = false;
            // A lock timeout counts as not acquiring, so data bytes are dropped but a pending
            // header can still be read.
            if (this.m_CriticalSection.EnterCriticalSection(Defines.SOneSecTimeOut))
            {
                isStillAcquiring = !this.m_OnDataFinishedWasCalled;
                this.m_CriticalSection.ExitCriticalSection();
            }

            int numBytes;
            byte[] byteBuffer;
            try
            {
                // Values[0] holds the byte count and Values[1] the bytes. A wrong type or a
                // missing entry throws, and the catch below treats it as corrupt data.
                numBytes = (int)res.Response.Values[0];
                byteBuffer = (byte[])res.Response.Values[1];

                if (this.GetDriver != null)
                {
                    this.GetDriver.DumpWithTime("Channel new data for {0}. numBytes: {1}", m_InternalAcquityName, numBytes);
                    if (this.GetDriver.OperationMode == OperationMode.DemoMode)
                    {
                        // The buffer is passed by reference, so the bytes processed below are
                        // whatever the driver leaves in it.
                        this.GetDriver.WriteDemoModeData(this.GetChannelNameForDemoMode, numBytes, ref byteBuffer);
                    }
                }
            }
            catch (Exception ex)
            {
                // general problem w/ marshalling
                this.AcquisitionDevice.AuditMessage(
                    AuditLevel.Debug,
                    string.Format("Acquity Channel log -> Error fetching data from Acquity interface! Exp: {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
                this.AcquisitionDevice.AuditMessage(AuditLevel.Error, Resources.ERR_DataCorrupt);
                // Marshalling failures are reported at debug and error level, but the response is
                // still returned to the caller.
                return res.Response;
            }

            // Empty or null packets are ignored. After AcqOn the first packet goes only to
            // ReadPackageHeader and is not buffered. Later packets are appended and parsed only
            // until data finished has been recorded.
            if ((numBytes != 0) && (byteBuffer != null))
            {
                if (this.m_ReadHeader)
                {
                    this.m_ReadHeader = !this.ReadPackageHeader(byteBuffer);
                }
                else if (isStillAcquiring)
                {
                    this.m_RawDataBuffer.AddBytesToBuffer(numBytes, byteBuffer);
                    this.ComputePackageAndSendPointsToDdk();
                }
            }

            return res.Response;
        }

        /// <summary>
        /// Returns true once the package header has been consumed; until then each new packet is
        /// offered here again.
        /// </summary>
        protected abstract bool ReadPackageHeader(byte[] byteBuffer);

        /// <summary>
        /// Runs after every appended packet to parse RawDataBuffer. Subclasses can count forwarded
        /// points through UpdateDataPointsSendToDdk, which OnDataFinished checks.
        /// </summary>
        protected abstract void ComputePackageAndSendPointsToDdk();
        
        public virtual void UpdateChannelDetailedStatus(XmlNode detailedStatus)
        {
            // Each dictionary is updated only if Create built it, so calling this before Create
            // does nothing.
            if (this.m_StringProperties != null)
            {
                AcquityBaseDevice.UpdateStringPropertiesFromDetailedStatus(detailedStatus, this.m_StringProperties);
            }

            if (this.m_NumericProperties != null)
            {
                AcquityBaseDevice.UpdateNumericPropertiesFromDetailedStatus(detailedStatus, this.m_NumericProperties);
            }

            if (this.m_BooleanProperties != null)
            {
                AcquityBaseDevice.UpdateBooleanPropertiesFromDetailedStatus(detailedStatus, this.m_BooleanProperties);
            }
        }

        /// <summary>
        /// Read without the critical section, so it may lag a concurrent update.
        /// </summary>
        public bool IsChannelAcquiringDemoMode { get { return this.m_IsChannelAcquiringInDemoMode; } }

        /// <summary>
        /// A device implementing both IChannel and IPDAChannel gets both NoMoreData calls; a device
        /// implementing neither gets none.
        /// </summary>
        public virtual void SendNoMoreData()
        {
            if (this.AcquisitionDevice != null)
            {
                if (this.AcquisitionDevice is IChannel)
                {
                    (this.AcquisitionDevice as IChannel).NoMoreData();
                }

                if (this.AcquisitionDevice is IPDAChannel)
                {
                    (this.AcquisitionDevice as IPDAChannel).NoMoreData();
                }
            }
        }

        #endregion

        #region Protected instance method and properties

        protected AcquityChannel(AcquityDriver driver, ChannelConfig config, IAcquityDevice owner)
        {
            this.m_Driver = driver;

            // The help text is the UV channel resource for every channel type, and the conversion
            // factor starts at 1 until a unit is resolved.
            this.m_HelpText = Resources.HID_UvChannel;
            this.m_DisplayName = config.DisplayName;
            this.m_ChannelCfg = config;
            this.m_RawDataBuffer = new DataBuffer();
            this.UnitConversionFactor = 1;
            this.m_Owner = owner;
        }
        
        protected string InternalAcquityChannelName
        {
            get { return this.m_InternalAcquityName; }
        }

        protected IDDK Ddk
        {
            get { return this.m_Ddk; }
        }

        protected DataBuffer RawDataBuffer
        {
            get { return this.m_RawDataBuffer; }
        }

        protected AcquityDriver GetDriver
        {
            get { return this.m_Driver; }
        }
        
        protected string HelpText
        {
            get { return this.m_HelpText; }
        }

        protected double? GetResolutionValue
        {
            // Null when the channel has no Resolution property.
            get { return this.m_ResolutionProperty == null ? default(double?) : this.m_ResolutionProperty.Value; }
        }

        protected void UpdateDataPointsSendToDdk(int update)
        {
           // Accumulated without the critical section; OnAcquisitionOn zeroes it for each run.
           this.m_DataPointsSendToDdk += update;
        }

        protected int DataPointsSendToDdk
        {
            // The counter is stored as a long; Convert.ToInt32 throws an OverflowException if it
            // exceeds Int32.MaxValue.
            get { return Convert.ToInt32(this.m_DataPointsSendToDdk); }
        }

        protected string GetChannelNameForDemoMode
        {
            get { return this.ChannelNameForDemoMode; }
        }

        protected IDevice AcquisitionDevice { get; set; }

        #endregion

        #region Private instance methods and properties

        protected string ChannelNameForDemoMode
        {
            get { return m_ChannelNameForDemoMode; }
        }

        /// <summary>
        /// Keeps the text before the first '#' and appends everything from the last '-'. For
        /// example, "UV#2-A" gives "UV" plus "-A", which is "UV-A". Without '#' only the hyphen
        /// suffix remains, so "AB-1" gives "-1". With neither character the result is empty, and an
        /// empty input yields the display name.
        /// </summary>
        private string GetModifiedChannelNameForDemoMode(string orgName)
        {
            if (string.IsNullOrEmpty(orgName))
            {
                return this.m_DisplayName;
            }

            int instanceIndex = orgName.IndexOf("#");
            string modifiedName = string.Empty;
            if (instanceIndex >= 0 && instanceIndex < orgName.Length)
            {
                modifiedName = orgName.Substring(0, instanceIndex);
            }

            int hyphenIndex = orgName.LastIndexOf("-");
            if (hyphenIndex >= 0 && hyphenIndex < orgName.Length)
            {
                modifiedName += orgName.Substring(hyphenIndex);
            }

            return modifiedName;
        }

        /// <summary>
        /// Starts at 1. UpdateConversionFactor sets it, and ActivateAndUpdateChannelId resets it
        /// for null info.
        /// </summary>
        protected double UnitConversionFactor { get; set; }

        protected virtual void UpdateConversionFactor(string unit)
        {
            // With no unit argument and no unit from GetChannels, the factor falls back to 1 with
            // a warning.
            if (string.IsNullOrEmpty(unit) && this.m_UnitFromGetChannelsCall == Unit.Unknown)
            {
                this.AcquisitionDevice.AuditMessage(AuditLevel.Warning, Resources.Warning_UnknownUnit);
                this.AcquisitionDevice.AuditMessage(AuditLevel.Debug,
                    string.Format(
                        CultureInfo.InvariantCulture, "Name of unknown version {0}", unit));
                this.UnitConversionFactor = 1;
                return;
            }

            var target = UnitUtils.FindForNonLocalizedName((unit ?? string.Empty).Replace(" ", string.Empty));

            Unit targetUnit;
            // A known GetChannels unit wins over a differing argument unit. For example, an
            // argument of AU with mAU from GetChannels makes mAU the target.
            if (target != this.m_UnitFromGetChannelsCall && this.m_UnitFromGetChannelsCall != Unit.Unknown)
            {
                targetUnit = this.m_UnitFromGetChannelsCall;
            }
            else
            {
                targetUnit = target;
            }

            // The chosen unit's name is stored before conversion is attempted, so the demo header
            // reflects it even if conversion fails.
            this.m_TargetUnit = UnitUtils.GetNonLocalizedName(targetUnit);

            try
            {
                // For config versions above 3, a factor from the config signal unit is set first
                // and then replaced by the mAU-based one whenever mAU converts to the target. If
                // neither converts, the previous factor stays.
                if (this.GetDriver != null && this.GetDriver.ConfigVersion != null && this.GetDriver.ConfigVersion.Value > 3)
                {
                    var source = UnitUtils.FindForNonLocalizedName(this.m_ChannelCfg.Signal.Unit);

                    if (UnitUtils.IsConvertible(source, targetUnit))
                    {
                        this.UnitConversionFactor = UnitUtils.Convert(targetUnit, source, 1);
                    }

                    if (UnitUtils.IsConvertible(Unit.MilliAbsorbanceUnit, targetUnit))
                    {
                        this.UnitConversionFactor = UnitUtils.Convert(
                            targetUnit, Unit.MilliAbsorbanceUnit, 1);
                    }
                }
                else if (this.m_ChannelCfg.Type == AcquityChannelType.Absorbance)
                {
                    var test = UnitUtils.FindForNonLocalizedName(unit);
                    var source = UnitUtils.FindForNonLocalizedName(this.m_ChannelCfg.Signal.Unit);
                    if (UnitUtils.IsConvertible(source, targetUnit))
                    {
                        this.UnitConversionFactor = UnitUtils.Convert(targetUnit, source, 1);
                    }
                }
            }
            catch (Exception)
            {
                // A failed lookup or conversion only audits a warning and leaves the factor at its
                // previous value.
                this.AcquisitionDevice.AuditMessage(AuditLevel.Warning, Resources.Warning_UnknownUnit);
            }
        }
        /// <summary>
        /// Fills the header only in demo operation mode. Rate and resolution are copied only when
        /// they have values, and string fields are copied whenever their property exists.
        /// </summary>
        protected virtual void CreateDemoChannelHeader(ref DemoModeChannelHeader header)
        {
            if (this.m_Driver != null && this.m_Driver.OperationMode == OperationMode.DemoMode)
            {
                header.ChannelId = this.m_InternalAcquityName;
                header.DisplayName = this.m_ChannelCfg.AcquityDisplayName;
                header.Is3DChannel = false;
                header.YUnit = this.m_TargetUnit;

                if (this.m_DataTypeProperty != null)
                {
                    header.DataType = this.m_DataTypeProperty.Value;
                }

                if (this.m_DataRateProperty != null && this.m_DataRateProperty.Value != null)
                {
                    header.SamplingRate = this.m_DataRateProperty.Value.Value;
                }

                if (this.m_DataModeProperty != null)
                {
                    header.DataMode = this.m_DataModeProperty.Value;
                }

                if (this.m_ResolutionProperty != null && this.m_ResolutionProperty.Value != null)
                {
                    header.Resolution = this.m_ResolutionProperty.Value.Value;
                }
            }
        }
         
        /// <summary>
        /// Hands the header to the driver only in demo operation mode, mirroring the check in
        /// CreateDemoChannelHeader.
        /// </summary>
        private void WriteHeaderDataForDemoMode(DemoModeChannelHeader header)
        {
            if (this.m_Driver != null && this.m_Driver.OperationMode == OperationMode.DemoMode)
            {
                this.m_Driver.WriteDemoHeaderData(header);
            }
        }

        protected virtual void OnDataFinished(DataFinishedEventArgs e)
        {
            try
            {
                if (this.GetDriver != null)
                {
                    this.GetDriver.DumpWithTime("Acquity Channel log -> OnDataFinished called for {0}", this.m_InternalAcquityName);
                }

                var doit = false;
                // Proceeds only for a running acquisition that was not aborted by a broadcast. A
                // lock timeout after five seconds also skips all the work.
                if (this.m_CriticalSection.EnterCriticalSection(Defines.SFiveSecTimeOut))
                {
                    doit = this.m_IsChannelAcquiringInDemoMode && this.m_AbortHasCalled == false;
                    this.m_CriticalSection.ExitCriticalSection();
                }

                if (!doit)
                {
                    return;
                }

                // NoMoreData is sent before the flags are cleared. Clearing
                // m_IsChannelAcquiringInDemoMode stops further demo-mode requests, and setting the
                // finished flag makes OnGetDataCallback drop late bytes.
                this.SendNoMoreData();
                if (this.m_CriticalSection.EnterCriticalSection(Defines.SInfiniteTimeOut))
                {
                    this.m_IsChannelAcquiringInDemoMode = false;
                    this.m_OnDataFinishedWasCalled = true;
                    this.m_CriticalSection.ExitCriticalSection();
                }

                if (this.m_ActiveProperty != null)
                {
                    this.m_ActiveProperty.Update(0);
                }

                this.AcquisitionDevice.AuditMessage(AuditLevel.Debug, string.Format("{0}: total number of data points read: {1}", this.m_DisplayName, this.m_DataPointsSendToDdk)); // don't translate->debug only

                // The zero-point abort applies only outside demo mode.
                if (this.m_DataPointsSendToDdk == 0 && this.GetDriver != null && !this.GetDriver.IsDemoModeActive())
                {
                    // no points were read while acquisition, abort this sample. It happens for example, that the Watersmethod is running 2,3 minutes, but the chromeleon sample has a runtime of 2 minutes.
                    this.AcquisitionDevice.AbortSample(Resources.ERR_BlankRunTimeTooShort);
                }

                if (this.GetDriver != null && this.GetDriver.IsDemoModeActive())
                {
                    // Removes the channel under the same demo name it was registered with.
                    this.GetDriver.UnregisterChannelForDemoRead(this.m_ChannelNameForDemoMode);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged to the audit trail and the trace and are not rethrown.
                this.AcquisitionDevice.AuditMessage(AuditLevel.Debug, this.m_InternalAcquityName + @": " + ex.Message + Environment.NewLine + ex.StackTrace);
                Trace.WriteLine(
                    "Acquity Channel log -> OnDataFinished exception for channel " + this.m_InternalAcquityName + ". Msg: " + ex.Message);
            }
        }

        protected virtual void OnAcquisitionOff(CommandEventArgs e)
        {
            try
            {
                // Ends the data stream early only when no point was forwarded in this run. The
                // acquiring flag is read without the lock, and it stays set for OnDataFinished to
                // clear.
                if (this.m_IsChannelAcquiringInDemoMode && this.m_DataPointsSendToDdk == 0)
                {
                    this.SendNoMoreData();
                }

                if (this.GetDriver != null)
                {
                    this.GetDriver.DumpWithTime(
                        "Acquity Channel log -> OnAcquisitionOff called for channel {0}", this.m_InternalAcquityName);
                }
            }
            catch (Exception ex)
            {
                this.AcquisitionDevice.AuditMessage(AuditLevel.Debug, this.m_InternalAcquityName + @": " + ex.Message + Environment.NewLine + ex.StackTrace);
                Trace.WriteLine(
                    "Acquity Channel log -> OnAcquisitionOff exception for channel " + this.m_InternalAcquityName + ". Msg: " + ex.Message);
            }
        }

        protected virtual void OnAcquisitionOn(CommandEventArgs e)
        {
            // If the lock is not obtained within ten seconds, the flags keep their previous
            // values.
            if (this.m_CriticalSection.EnterCriticalSection(Defines.STenSecTimeOut))
            {
                this.m_AbortHasCalled = false;
                this.m_IsChannelAcquiringInDemoMode = true;
                this.m_CriticalSection.ExitCriticalSection();
            }

            // Without a driver connection the channel's data is closed at once, and the
            // properties, counter and header flag are left as they were.
            if (this.GetDriver.IsConnected == false)
            {
                this.SendNoMoreData();
                return;
            }

            if (this.m_ActiveProperty != null)
            {
                this.m_ActiveProperty.Update(1);
            }

            if (this.m_ChannelCfg != null)
            {
                if (this.m_DataRateProperty != null)
                {
                    this.m_DataRateProperty.LogValue();
                }

                if (this.m_DataTypeProperty != null)
                {
                    this.m_DataTypeProperty.LogValue();
                }

                if (this.m_DataModeProperty != null)
                {
                    this.m_DataModeProperty.LogValue();
                }

                if (this.m_ActiveProperty != null)
                {
                    this.m_ActiveProperty.LogValue();
                }

                if (this.m_ResolutionProperty != null)
                {
                    this.m_ResolutionProperty.LogValue();
                }
            }

            // Reset after logging so that the new run counts points from zero and treats its first
            // packet as the header.
            this.m_DataPointsSendToDdk = 0;
            this.m_ReadHeader = true;

            if (this.GetDriver != null)
            {
                this.GetDriver.DumpWithTime("Acquity Channel log -> OnAcquisitionOn called for channel {0}", this.m_InternalAcquityName);
            }

            // run the clock, if it is not running yet: data times for demomode
            if (this.GetDriver != null && this.GetDriver.IsDemoModeActive())
            {
                // The driver clock is keyed by the demo name, as registration is.
                this.GetDriver.StartClock(this.ChannelNameForDemoMode);
            }
        }
        
        /// <summary>
        /// Counts the AcqOn and AcqOff command steps owned by this channel's device and reports
        /// rule violations as audit errors. For example, two AcqOn steps and one AcqOff step
        /// produce a mismatch error and a multiple-AcqOn error. A missing device, context or
        /// Acquity custom data skips all checks.
        /// </summary>
        protected virtual void ExecuteSematicChecks(PreflightEventArgs args, bool pfToRun)
        {
            int numOfCmdAcqON = 0, numOfCmdAcqOff = 0;
            if (this.AcquisitionDevice == null || args == null || args.RunContext == null || args.RunContext.CustomData == null)
            {
                return;
            }

            if ((args.RunContext.CustomData is AcquityRunContextInfo) == false)
            {
                return;
            }

            var custom = args.RunContext.CustomData as AcquityRunContextInfo;
            if (custom == null)
            {
                return;
            }

            var commands = custom.GetProgramStepsOfType<ICommandStep>();
            if (commands != null)
            {
                foreach (var cmdStep in commands)
                {
                    if (cmdStep == null || cmdStep.Command == null)
                    {
                        continue;
                    }

                    var cmdStepOwner = cmdStep.Command.Owner;                                       
                    if (cmdStepOwner == this.AcquisitionDevice)
                    {
                        if (cmdStep.Command.Name == Defines.SAcqOnStr)
                        {
                            // Any acquisition command in a manual run is an error and ends the
                            // check at once, so the remaining steps and count checks are skipped.
                            if (args.RunContext.IsManual)
                            {
                                this.AcquisitionDevice.AuditMessage(
                                    AuditLevel.Error,
                                    string.Format(CultureInfo.CurrentCulture, Resources.ERR_ManualModeNotAllowed, cmdStep.Command.Owner.Name, cmdStep.Command.Name));
                                return;
                            }

                            ++numOfCmdAcqON;

                            // check retention time of acqon
                            if (Math.Abs(cmdStep.Retention.Minutes) > 0.0001)
                            {
                                this.AcquisitionDevice.AuditMessage(
                                     AuditLevel.Error, Resources.ERR_AcqOnRetentionTime);
                            }
                        }

                        if (cmdStep.Command.Name == Defines.SAcqOffStr)
                        {
                            if (args.RunContext.IsManual)
                            {
                                this.AcquisitionDevice.AuditMessage(
                                    AuditLevel.Error,
                                    string.Format(CultureInfo.CurrentCulture, Resources.ERR_ManualModeNotAllowed, cmdStep.Command.Owner.Name, cmdStep.Command.Name));
                                return;
                            }

                            ++numOfCmdAcqOff;
                        }
                    }
                }
            }

            if (numOfCmdAcqON != numOfCmdAcqOff)
            {
                this.AcquisitionDevice.AuditMessage(AuditLevel.Error, Resources.ERR_AcqOnOffMismatch);
            }

            if (numOfCmdAcqON > 1)
            {
                this.AcquisitionDevice.AuditMessage(
                    AuditLevel.Error,
                    string.Format(CultureInfo.CurrentCulture, Resources.ERR_MultipleAcqCommands, Defines.SAcqOnStr, this.AcquisitionDevice.Name));
            }

            if (numOfCmdAcqOff > 1)
            {
                this.AcquisitionDevice.AuditMessage(
                       AuditLevel.Error,
                       string.Format(CultureInfo.CurrentCulture, Resources.ERR_MultipleAcqCommands, Defines.SAcqOffStr, this.AcquisitionDevice.Name));
            }

            // Runs when either command is present. With only an AcqOff step, both this block and
            // the no-AcqOn block below apply.
            if (numOfCmdAcqOff > 0 || numOfCmdAcqON > 0)
            {
                // These checks run only for pre-execution and ready checks, and never in demo
                // mode. Acquisition commands are refused in power-failure and emergency runs.
                // Otherwise the channel must also be selected in the Talrelor method.
                if (custom.IsPreExecCheck || custom.IsReadyCheck)
                {
                    if (!this.GetDriver.IsDemoModeActive())
                    {
                        if (args.RunContext != null && (args.RunContext.IsPowerFailure || args.RunContext.IsEmergency))
                        {
                            this.AcquisitionDevice.AuditMessage(
                            AuditLevel.Error, Resources.ERR_NoAcqCmdsInEmergency);
                        }
                        else if (custom.IsChannelSelectedForDataAcq(this) == false)
                        {
                            this.AcquisitionDevice.AuditMessage(
                            AuditLevel.Error, Resources.ERR_ChanActiveInPgmNotTalrelorMethod);
                        }
                    }
                }
            }

            if (numOfCmdAcqON == 0)
            {
                if (custom.IsPreExecCheck || custom.IsReadyCheck)
                {
                    // The reverse case: a channel selected in the Talrelor method but with no AcqOn
                    // is an error, unless FLR scan mode is active.
                    if (!args.RunContext.IsEmergency && !args.RunContext.IsPowerFailure && !this.GetDriver.IsDemoModeActive() && custom.IsChannelSelectedForDataAcq(this) && !custom.IsScanModeActiveForFlr)
                    {
                        this.AcquisitionDevice.AuditMessage(
                        AuditLevel.Error, Resources.ERR_ChanActiveTalrelorMethodNotInPgm);
                    }
                }
            }
        }

        protected virtual void OnPreflightEnd(PreflightEventArgs args)
        {
            // pfToRun is false here, as it is for the semantic-check event.
            this.ExecuteSematicChecks(args, false);
        }

        protected virtual void OnTransferPfToRun(PreflightEventArgs args)
        {
            // Checks run first. The buffer and the finished flag are then reset so the new run's
            // data is accepted, and in demo operation mode the current header is written out.
            this.ExecuteSematicChecks(args, true);
            
            if (this.m_RawDataBuffer != null)
            {
                this.m_RawDataBuffer.Reset();
            }

            this.m_OnDataFinishedWasCalled = false;
            if (this.m_Driver != null && this.m_Driver.OperationMode == OperationMode.DemoMode)
            {
                var header = new DemoModeChannelHeader();
                this.CreateDemoChannelHeader(ref header);
                this.WriteHeaderDataForDemoMode(header);
            }
        }

        private void OnBroadcast(BroadcastEventArgs args)
        {
            try
            {
                // Only the listed broadcasts act; any other value falls through the switch
                // unchanged.
                switch (args.Broadcast)
                {
                    case Broadcast.EndOfPreflight:
                    case Broadcast.run:
                    case Broadcast.AcquisitionPowerFailureReady:
                        {
                            // channel was aborted
                            if (this.m_CriticalSection.EnterCriticalSection(Defines.SInfiniteTimeOut))
                            {
                                // An abort-type broadcast during acquisition closes the data
                                // stream and marks the abort, so OnDataFinished does nothing. It
                                // also clears the id, so no non-demo requests are built until a
                                // new id arrives.
                                if (this.m_IsChannelAcquiringInDemoMode)
                                {
                                    this.SendNoMoreData();
                                    this.m_AbortHasCalled = true;
                                    this.m_IsChannelAcquiringInDemoMode = false;
                                    this.m_InternalAcquityName = string.Empty;
                                    this.m_OnDataFinishedWasCalled = false;
                                }

                                this.m_CriticalSection.ExitCriticalSection();
                            }

                            if (this.m_RawDataBuffer != null)
                            {
                                this.m_RawDataBuffer.Reset();
                            }

                            break;
                        }

                    case Broadcast.PreflightEnd:
                        {
                            // state: ready -> channel has switched off
                            this.m_InternalAcquityName = string.Empty;
                            // Unlike the abort case, this runs without the lock and whether or not
                            // the channel was acquiring.
                            this.m_OnDataFinishedWasCalled = false;
                            if (this.m_RawDataBuffer != null)
                            {
                                this.m_RawDataBuffer.Reset();
                            }

                            break;
                        }

                    case Broadcast.Fractionate:
                    {
                        break;
                    }

                    case Broadcast.Load:
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors inside the handler go to the driver's audit trail at debug level and are
                // not rethrown.
                this.GetDriver.PrintToAuditTrail(AuditLevel.Debug,
                    string.Format("Acquity Channel OnBroadcast log -> Exp: {0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
            }
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call does nothing. Managed cleanup unhooks the same handlers that Create
        /// attached and empties the property maps; the properties themselves remain on the device.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.m_IsDisposed)
            {
                if (disposing)
                {
                    // remove event handlers for channel object
                    if (this.m_Owner != null)
                    {
                        this.m_Owner.AcquityOnPreflightEnd -= this.OnPreflightEnd;
                        this.m_Owner.AcquityOnTansferPfToRun -= this.OnTransferPfToRun;
                        this.m_Owner.AcquityOnExecuteSemanticCheck -= this.OnPreflightEnd;
                    }

                    // Now unsubscribe to the Device OnBroadcast event
                    if (this.AcquisitionDevice != null)
                    {
                        this.AcquisitionDevice.OnBroadcast -= this.OnBroadcast;
                    }

                    if (this.m_RawDataBuffer != null)
                    {
                        this.m_RawDataBuffer.Reset();
                    }

                    if (this.m_StringProperties != null)
                    {
                        this.m_StringProperties.Clear();
                    }

                    if (this.m_NumericProperties != null)
                    {
                        this.m_NumericProperties.Clear();
                    }

                    if (this.m_BooleanProperties != null)
                    {
                        this.m_BooleanProperties.Clear();
                    }
                }

                this.m_IsDisposed = true;
            }
        }

        #endregion

    }
}
