/*
 * Acts as a host driver that wraps an instrument control framework: it loads an XML driver
 * configuration, builds host devices, channels and scan writers from the framework's device
 * descriptions and signal infos, and carries run, status and configuration traffic between the two
 * sides. Init must run before Connect. Init parses the configuration into the sub-channel,
 * spectrum and scan arrays that the channel-creation steps read, and creates the control, method
 * and pretreatment objects that the rest of the class shares. Connect starts two worker threads
 * that poll status and monitor data about once a second while holding a lock on the control
 * object, and Disconnect stops and joins them. Framework events and send-receive or generic XML
 * requests pass through this class to the system device and the device arrays, which the Find
 * methods search by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Reflection;
using System.Threading;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using Agilent.InstrumentControl.Interface;
using Agilent.InstrumentControl.Framework;
using Agilent.ICF.Common;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace Agilent.ICF.Driver
{
    #region ICFDriver
    /// <summary>
    /// One instance serves one instrument. A named mutex per instrument name makes a second
    /// instance for the same name audit an error and skip all device creation.
    /// </summary>
    [DriverID("Mivotor.Agilent.ICF.System")]
    public class ICFDriver : IDriver, IDriverSendReceive, IDriverGenericXmlRequest, IDeviceFinder
    {
        // Define used constant values
        private const string DriverVersion = "1.0";
        /// <summary>
        /// Field separator for send-receive commands. The command name is always the text before
        /// the first '#'.
        /// </summary>
        private const string StrSep = "#";
        /// <summary>
        /// Upper bound on each data dictionary chunk returned by GetDataDictionary, counting the
        /// trailing continuation character. A chunk therefore carries at most 19999 characters of
        /// content plus '~'.
        /// </summary>
        private const int MaxPartLength = 20000;
        /// <summary>
        /// Marks a data dictionary chunk that has more parts following. Both the download and
        /// upload paths use it, and a chunk without it is treated as the last one.
        /// </summary>
        private const string StrContinuationChar = "~";
        // Constant strings for Xml
        private const string StrPollingUpdateStatus = "PollingUpdateStatus";
        private const string StrPollingForConfiguration = "PollingForConfiguration";
        /// <summary>
        /// This is a prefix only: the new configuration XML follows the colon in the same CustomXML
        /// text.
        /// </summary>
        private const string StrSendingNewConfiguration = "SendingNewConfiguration:";
        private const string StrPollingForChangedConfiguration = "PollingForChangedConfiguration";
        private const string StrGetOfflineStatus = "GetOfflineStatus";
        /// <summary>
        /// Data dictionary transfer commands, accepted both as send-receive tokens and as CustomXML
        /// text.
        /// </summary>
        private const string StrGetDataDictionaryInit = "GetDataDictionaryInit";
        private const string StrGetDataDictionary = "GetDataDictionary";
        private const string StrSetDataDictionary = "SetDataDictionary";
        private const string StrSetDataDictionaryDone = "SetDataDictionaryDone";
        /// <summary>
        /// Autoconfiguration commands. They are accepted only through send-receive, and only while
        /// the driver is not connected.
        /// </summary>
        private const string StrAutoconfigPlainIP = "AutoconfigPlainIP";
        private const string StrAutoconfigXml = "AutoconfigXml";
        private const string StrNone = "<None>";
        /// <summary>
        /// Pause in milliseconds between iterations of both worker threads, so each polls about
        /// once a second plus the time the poll itself takes.
        /// </summary>
        private const int TimeThreadSleepMsec = 1000; // writing too much audit messages slow things down

        // Driver data
        private IDDK m_DDK;
        /// <summary>
        /// Root host device. It is created in InternalInit and is set as owner of every generic,
        /// injector, fraction collector, channel and scan writer device.
        /// </summary>
        internal ICFSystemDevice m_SystemDevice;
        /// <summary>
        /// Whole driver configuration XML. The constructor loads it from the default file, the host
        /// can replace it through IDriver.Configuration, and GetXmlConfiguration parses it.
        /// </summary>
        private string m_Configuration;
        /// <summary>
        /// Driver Version parameter read from the configuration; Connect compares it with
        /// DriverVersion.
        /// </summary>
        internal string m_ConfigVersion;
        internal string m_DeviceName;
        internal bool m_AllowOffline;       // true meaning that instrument offline may be done
        internal bool m_Request3dLicense;
        internal string m_InjectResponseInputPortName;   // null means no inject response pin
        /// <summary>
        /// Framework configuration text from the ICF Configuration parameter. Every Config, Method,
        /// Pretreatment and Control object receives it, and ForwardConfigurationChange replaces it.
        /// </summary>
        internal string m_IcfConfiguration;
        private Thread m_StatusPollThread;
        private Thread m_ManualAcquisitionThread;
        /// <summary>
        /// Non-null only in the instance that created the named mutex. It gates the device setup in
        /// InternalInit and is closed in Exit.
        /// </summary>
        private Mutex m_mutex;
        /// <summary>
        /// Data service shared with the control, method and autoconfiguration objects. If Init did
        /// not create it, the autoconfig commands create it on first use.
        /// </summary>
        internal DriverData m_driverData;
        private IICControl m_IcfControl;
        /// <summary>
        /// Set by ICFInitialize and cleared by ICFTerminate. While it is set, both autoconfig
        /// commands are refused.
        /// </summary>
        private bool m_isConnected;
        private IICMethod m_IcfMethod;
        private IICPretreatment m_IcfPretreatment;
        internal LoggingService m_loggingService;
        /// <summary>
        /// Loop flags for the two worker threads. They are volatile so that a change made on the
        /// host thread is seen by the worker on its next loop check.
        /// </summary>
        private volatile bool m_keepgoingManualAcquisitionThread = false;
        private volatile bool m_keepgoingStatusPollThread = false;
        /// <summary>
        /// Connection state seen on the previous status poll. It lets the poll run one more time
        /// after the connection drops.
        /// </summary>
        private bool m_previousConnectionStateOK = false;
        /// <summary>
        /// Last uploaded status text. Status is pushed to the devices only when a new upload
        /// differs from it.
        /// </summary>
        private string m_previousStatus;
        /// <summary>
        /// Device arrays start empty, so loops and lookups before Init iterate nothing. Init
        /// reallocates them with fixed sizes and can leave slots null, which is why every loop over
        /// them checks for null.
        /// </summary>
        internal ICFGenericDevice[] m_MyGenericDevices = new ICFGenericDevice[0];
        internal ICFInjectorDevice[] m_MyInjectorDevices = new ICFInjectorDevice[0];
        internal ICFFractionCollectorDevice[] m_MyFractionCollectorDevices = new ICFFractionCollectorDevice[0];
        internal ICFChromSignalDevice[] m_MyChromSignalDevices = new ICFChromSignalDevice[0];
        internal ICFSpectrumSignalForDADDevice[] m_MySpectrumSignalDevices = new ICFSpectrumSignalForDADDevice[0];
        internal ScanWriterDevice[] m_MyScanWriterDevices = new ScanWriterDevice[0];
        #region bTrack 650
        /// <summary>
        /// Sub-device, channel, spectrum and scan entries parsed from the driver configuration.
        /// GetXmlConfiguration builds new arrays for them on each parse.
        /// </summary>
        internal SubDevice[] m_SubDevices = new SubDevice[0];
        #endregion
        internal SubChannel[] m_SubChannels = new SubChannel[0];
        internal SubScan[] m_SubSpectra = new SubScan[0];
        internal SubScan[] m_SubScans = new SubScan[0];
        /// <summary>
        /// Transfer buffer for the data dictionary file. Downloads fill it in GetDataDictionaryInit
        /// and drain it chunk by chunk; uploads build it from SetDataDictionary chunks, and
        /// SetDataDictionaryDone writes it to disk.
        /// </summary>
        private string m_dataDictionary = String.Empty;

        // Constructor
        public ICFDriver()
        {
            // Register to resolve assembly to determine where the Agilent.InstrumentControl.Framework assembly is located
            AppDomain domain = AppDomain.CurrentDomain;
            // Registered before any framework type is touched. Framework assemblies that the
            // runtime cannot find by itself are then looked up in the framework's install
            // directory.
            domain.AssemblyResolve += new ResolveEventHandler(MyResolveEventHandler);

            // read the XML configuration string from the driver file
            // and assign it to a local field
            try
            {
                XmlDocument xRdr = new XmlDocument();
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                path = Path.Combine(path, "DefaultConfiguration.xml");
                // Reads the default configuration file next to this assembly. A missing or
                // malformed file throws, is traced and rethrown, so the driver object is not
                // constructed.
                xRdr.Load(path);
                m_Configuration = xRdr.OuterXml;
                // Parsing here fills the device name, flags and sub arrays already at
                // construction, so members used before Init see the values from the default file.
                GetXmlConfiguration();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                throw;
            }
        }

        // load missing assemblies from the installation directory of the instrument control framework
        private static Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
        {
            // Returns null whenever it cannot supply the assembly. The runtime then continues its
            // normal load failure instead of getting an exception from the handler.
            try
            {
                // Registry.GetValue returns null when the key is missing and the given empty
                // default when the value is missing. Both cases end in the null return below.
                string installDir = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Agilent Technologies\InstrumentControlFramework\Inst1", "INSTALLATIONDIRECTORY", "") as string;
                if (String.IsNullOrEmpty(installDir))
                {
                    return null;
                }
                // Uses the simple name before the first comma of the full assembly name; for
                // example 'Some.Library, Version=..., Culture=neutral' becomes 'Some.Library.dll'.
                string fileName = args.Name.Split(',')[0] + ".dll";
                string path = Path.Combine(installDir, fileName).TrimEnd(Path.DirectorySeparatorChar);
                // LoadFrom throws if the file is absent, and the catch turns that into null.
                Assembly assembly = Assembly.LoadFrom(path);
                return assembly;
            }
            catch
            {
                return null;
            }
        }

        // defined in interface IDriver
        string IDriver.Configuration
        {
            get { return m_Configuration; }
            set { m_Configuration = value; }
        }

        // defined in interface IDriver
        void IDriver.Init(IDDK ddk)
        {
            try
            {
                // A missing file during initialisation ends Init silently. Other exceptions that
                // InternalInit lets out propagate to the host.
                InternalInit(ddk);
            }
            catch (System.IO.FileNotFoundException)
            {   // do not complain if some necessary files are missing
            }
        }

        // initialisation code started from interface method IDriver.Init
        private void InternalInit(IDDK ddk)
        {
            // Load configuration if necessary
            try
            {
                // Parses m_Configuration again, since the host may have replaced it through
                // IDriver.Configuration after construction. A parse failure is traced and
                // rethrown.
                GetXmlConfiguration();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                throw;
            }

            // Stored before MyInstrumentName is called below, because that method returns an empty
            // name while m_DDK is null.
            m_DDK = ddk;    // store DDK on persistent member
            m_DDK.OnInstrumentNameChanged += new InstrumentNameChangedHandler(m_DDK_OnInstrumentNameChanged);

            // Verify chrom files exist
            try
            {   // check chrom and data dictionary files, throwing exception if they don't exist
                // A failed check is only audited, and initialisation continues.
                ApplicationCustomizationChecker.Check();
            }
            catch (Exception ex)
            {
                m_DDK.AuditMessage(AuditLevel.Error, ex.Message);
            }

            // Create singleton object
            String strInstrumentName = String.Format("Agilent.ICF.Driver - {0}", MyInstrumentName());
            try
            {   // Method OpenExisting with read permissions, which means if it does not exist, an exception is thrown
                // If a mutex with this instrument's name already exists, OpenExisting succeeds and
                // an error is audited. m_mutex then stays null, so all device setup below is
                // skipped.
                Mutex.OpenExisting(strInstrumentName, MutexRights.ReadPermissions);
                m_DDK.AuditMessage(AuditLevel.Error, Agilent.ICF.Driver.Properties.Resources.ERR_OnlyOneInstance);
            }
            catch
            {   // Method OpenExisting with read permissions, which means it does not yet exist on the first start of the driver
                // Any failure to open goes here, and the new mutex is created with initial
                // ownership. From here on, m_mutex being non-null lets the rest of initialisation
                // run.
                m_mutex = new Mutex(true, strInstrumentName);
            }

            // Initialise everything else
            if (m_mutex != null)
            {
                try
                {
                    string path = Assembly.GetExecutingAssembly().Location;
                    path = Path.GetDirectoryName(path);

                    // Data service rooted at the driver's directory. It must exist before the
                    // control and method objects receive it.
                    m_driverData = new DriverData(path);

                    m_SystemDevice = new ICFSystemDevice(this);
                    // The logging service wraps the system device, so it is created first and
                    // handed to the control below.
                    m_loggingService = new LoggingService(m_SystemDevice);

                    // Configure the control object
                    m_IcfControl = new Control();
                    m_IcfControl.SetLoggingService(m_loggingService);
                    m_IcfControl.SetDataService(m_driverData);
                    // The control, method and pretreatment objects all receive the same framework
                    // configuration text. ForwardConfigurationChange later pushes a changed
                    // configuration into all three.
                    m_IcfControl.Configuration = ICFConfiguration;

                    // Configure the method object
                    m_IcfMethod = new Method();
                    m_IcfMethod.SetDataService(m_driverData);
                    m_IcfMethod.Configuration = ICFConfiguration;
                    // Starts from the framework's default method. A Method notification later
                    // replaces it with the uploaded method.
                    m_IcfMethod.Method = m_IcfMethod.DefaultMethod;

                    // Configure the pretreatment object
                    m_IcfPretreatment = new Pretreatment();
                    m_IcfPretreatment.Configuration = ICFConfiguration;
                    // Starts from the default pretreatment. A Pretreatment notification later
                    // replaces it with the uploaded one.
                    m_IcfPretreatment.Pretreatment = m_IcfPretreatment.DefaultPretreatment;

                    // Now use the config object to create device objects
                    using (IICConfig config = new Config())
                    {
                        config.Configuration = ICFConfiguration;
                        // A temporary config object sizes the device arrays: one generic slot per
                        // device description, one injector slot per method injector, and one
                        // fraction collector slot per method fraction collector. The create steps
                        // fill these slots later, and some may stay null.
                        IICDeviceDescription[] icfDeviceDescriptions = config.GetDeviceDescriptions();
                        m_MyGenericDevices = new ICFGenericDevice[icfDeviceDescriptions.Length];
                        m_MyInjectorDevices = new ICFInjectorDevice[m_IcfMethod.Injectors.Length];
                        m_MyFractionCollectorDevices = new ICFFractionCollectorDevice[m_IcfMethod.FractionCollectors.Length];
                    }

                    // call SystemDevice.Create
                    // this will in turn call all other Create methods
                    m_SystemDevice.Create(ddk);

                    // Framework events are subscribed only after the system device exists, because
                    // every handler forwards to it. Exit removes the same handlers.
                    m_IcfControl.ConnectionStateEvent += OnConnectionState;
                    m_IcfControl.ErrorStateEvent += OnErrorState;
                    m_IcfControl.InstrumentNotificationEvent += OnInstrumentNotification;
                    m_IcfControl.ReadyStateEvent += OnReadyState;
                    m_IcfControl.RunStateEvent += OnRunState;
                    m_IcfControl.AdHocRunStart += OnAdHocRunStart;
                    m_IcfControl.ControlAbort += OnControlAbort;

                    // Runs after the arrays are sized above. It also relies on GetXmlConfiguration
                    // having filled the sub-channel, spectrum and scan arrays that the two channel
                    // steps read.
                    CreateGenericAndInjectorDevices();
                    CreateChannelDevicesForChmAuxMonSignals();
                    CreateChannelDevicesForSpectrumSignals();
                }
                catch (NullReferenceException nre)
                {
                    // A null reference whose Source equals the string tested here gets a dedicated
                    // configuration message. Every other one is audited with its message and stack
                    // trace.
                    if (nre.Source.Equals("Ag7697Driver"))
                    {
                        m_DDK.AuditMessage(AuditLevel.Error, Agilent.ICF.Driver.Properties.Resources.ERR_7697HSNotConfiguredCorrectly);
                    }
                    else
                    {
                        String strOut = String.Format(Agilent.ICF.Driver.Properties.Resources.ERR_DuringInit, nre.Message);
                        m_DDK.AuditMessage(AuditLevel.Error, strOut);
                        m_DDK.AuditMessage(AuditLevel.Event, nre.StackTrace);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are audited rather than rethrown, so Init returns normally and the
                    // devices created before the failure remain.
                    String strOut = String.Format(Agilent.ICF.Driver.Properties.Resources.ERR_DuringInit, ex.Message);
                    m_DDK.AuditMessage(AuditLevel.Error, strOut);
                    m_DDK.AuditMessage(AuditLevel.Event, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Subscribed in InternalInit; a name change is not acted on.
        /// </summary>
        private void m_DDK_OnInstrumentNameChanged(InstrumentNameChangedArgs args)
        {
        }

        private string MyInstrumentName()
        {
            // Maps the DDK's instrument bit mask to a host instrument name. Returns empty when
            // there is no DDK, no map, or no matching flag.
            if (m_DDK == null)
            {
                return String.Empty;
            }
            if (m_DDK.InstrumentMap != null)
            {
                long instrumentMap = m_DDK.InstrumentMap.Value;
                InstrumentID? instrumentID = null;
                // The sixteen flags are tested in order, and a later match overwrites an earlier
                // one, so the highest-numbered set flag wins. A mask holding Instrument2 and
                // Instrument5 yields the name of Instrument5.
                if ((instrumentMap & (long)InstrumentID.Instrument1) == (long)InstrumentID.Instrument1)
                    instrumentID = InstrumentID.Instrument1;
                if ((instrumentMap & (long)InstrumentID.Instrument2) == (long)InstrumentID.Instrument2)
                    instrumentID = InstrumentID.Instrument2;
                if ((instrumentMap & (long)InstrumentID.Instrument3) == (long)InstrumentID.Instrument3)
                    instrumentID = InstrumentID.Instrument3;
                if ((instrumentMap & (long)InstrumentID.Instrument4) == (long)InstrumentID.Instrument4)
                    instrumentID = InstrumentID.Instrument4;
                if ((instrumentMap & (long)InstrumentID.Instrument5) == (long)InstrumentID.Instrument5)
                    instrumentID = InstrumentID.Instrument5;
                if ((instrumentMap & (long)InstrumentID.Instrument6) == (long)InstrumentID.Instrument6)
                    instrumentID = InstrumentID.Instrument6;
                if ((instrumentMap & (long)InstrumentID.Instrument7) == (long)InstrumentID.Instrument7)
                    instrumentID = InstrumentID.Instrument7;
                if ((instrumentMap & (long)InstrumentID.Instrument8) == (long)InstrumentID.Instrument8)
                    instrumentID = InstrumentID.Instrument8;
                if ((instrumentMap & (long)InstrumentID.Instrument9) == (long)InstrumentID.Instrument9)
                    instrumentID = InstrumentID.Instrument9;
                if ((instrumentMap & (long)InstrumentID.Instrument10) == (long)InstrumentID.Instrument10)
                    instrumentID = InstrumentID.Instrument10;
                if ((instrumentMap & (long)InstrumentID.Instrument11) == (long)InstrumentID.Instrument11)
                    instrumentID = InstrumentID.Instrument11;
                if ((instrumentMap & (long)InstrumentID.Instrument12) == (long)InstrumentID.Instrument12)
                    instrumentID = InstrumentID.Instrument12;
                if ((instrumentMap & (long)InstrumentID.Instrument13) == (long)InstrumentID.Instrument13)
                    instrumentID = InstrumentID.Instrument13;
                if ((instrumentMap & (long)InstrumentID.Instrument14) == (long)InstrumentID.Instrument14)
                    instrumentID = InstrumentID.Instrument14;
                if ((instrumentMap & (long)InstrumentID.Instrument15) == (long)InstrumentID.Instrument15)
                    instrumentID = InstrumentID.Instrument15;
                if ((instrumentMap & (long)InstrumentID.Instrument16) == (long)InstrumentID.Instrument16)
                    instrumentID = InstrumentID.Instrument16;
                if (instrumentID != null)
                    return m_DDK.GetInstrumentName((InstrumentID)instrumentID);
            }

            return String.Empty;
        }
        
        // create generic and injector devices from the device descriptions
        private void CreateGenericAndInjectorDevices()
        {
            // Each device description becomes an injector if possible, otherwise a fraction
            // collector, otherwise a generic device. Generic devices are packed from slot 0: with
            // five descriptions, one a sampler and one a fraction collector, slots 0 to 2 are
            // filled and slots 3 and 4 stay null.
            using (IICConfig config = new Config())
            {
                config.Configuration = ICFConfiguration;
                IICDeviceDescription[] icfDeviceDescriptions = config.GetDeviceDescriptions();
                int iGeneric = 0;
                foreach (IICDeviceDescription icfDeviceDescription in icfDeviceDescriptions)
                {
                    ICFInjectorDevice injectorDev = TryCreateInjectorDevice(icfDeviceDescription);
                    // A description not taken as an injector falls through to the fraction
                    // collector test and then becomes a generic device. This includes a second
                    // sampler rejected below.
                    if (injectorDev == null)                        // no injector
                    {
                        ICFFractionCollectorDevice fractionCollectorDev = TryCreateFractionCollectorDevice(icfDeviceDescription);
                        if (fractionCollectorDev == null)
                        {
                            m_MyGenericDevices[iGeneric] = CreateGenericDevice(icfDeviceDescription);
                            m_MyGenericDevices[iGeneric].SetOwner(m_SystemDevice.AsIDevice());
                            iGeneric++;
                        }
                    }
                }
            }
        }

        private ICFGenericDevice CreateGenericDevice(IICDeviceDescription deviceDescription)
        {
            return new ICFGenericDevice(this, m_DDK, deviceDescription, Agilent.ICF.Driver.Properties.Resources.HID_GenericDevice);
        }

        private ICFInjectorDevice TryCreateInjectorDevice(IICDeviceDescription deviceDescription)
        {
            // Matches the description against the method's injectors by device ID, and only the
            // SAMPLER or CE role qualifies. A matching injector with another role lets the search
            // go on to the next injector.
            foreach (IICInjector injector in m_IcfMethod.Injectors)
            {
                if (injector.Device.DeviceID == deviceDescription.DeviceID)
                {
                    if (deviceDescription.RoleID == "SAMPLER" ||
                        deviceDescription.RoleID == "CE")
                    {                       // sampler or CE are handled alike,both handle injector
                        // InjectorPresent is false only when the injector array has length zero,
                        // that is, when the method reported no injectors at init.
                        if (InjectorPresent == false)
                        {   // no room for an injector device
                            return null;
                        }
                        // Only slot 0 of the injector array is ever filled. A second matching
                        // description gets a warning and null, and then ends up as a generic
                        // device.
                        if (m_MyInjectorDevices[0] == null)
                        {   // so far no injector device created, create it now
                            m_MyInjectorDevices[0] = CreateInjectorDevice(m_IcfMethod, injector, deviceDescription);
                            m_MyInjectorDevices[0].SetOwner(m_SystemDevice.AsIDevice());
                            return m_MyInjectorDevices[0];
                        }
                        else
                        {   // we created yet that injector device, so more injection devices exists somehow, issue error message
                            string strMsg = string.Format(Agilent.ICF.Driver.Properties.Resources.ERR_OneInjectorOnly, injector.ID);
                            m_DDK.AuditMessage(AuditLevel.Warning, strMsg);
                            return null;
                        }
                    }
                }
            }
            return null;    // no injector device found
        }

        private ICFInjectorDevice CreateInjectorDevice(IICMethod method, IICInjector injector, IICDeviceDescription deviceDescription)
        {
            return new ICFInjectorDevice(this, m_DDK, method, injector, deviceDescription);
        }

        private ICFFractionCollectorDevice TryCreateFractionCollectorDevice(IICDeviceDescription deviceDescription)
        {
            // Matches by device ID with role AFC and fills the first free slot. When every slot is
            // taken it returns null, and the description becomes a generic device.
            foreach (IICFractionCollector fractionCollector in m_IcfMethod.FractionCollectors)
            {
                if (fractionCollector.Device.DeviceID == deviceDescription.DeviceID &&
                    deviceDescription.RoleID == "AFC")
                {                       // fraction collector devices
                    for (int iIndex = 0; iIndex < m_MyFractionCollectorDevices.GetLength(0); iIndex++)
                    {
                        if (m_MyFractionCollectorDevices[iIndex] == null)
                        {   // so far no fraction collector device created, create it now
                            m_MyFractionCollectorDevices[iIndex] =
                                CreateFractionCollectorDevice(m_IcfMethod, fractionCollector, deviceDescription);
                            m_MyFractionCollectorDevices[iIndex].SetOwner(m_SystemDevice.AsIDevice());
                            return m_MyFractionCollectorDevices[iIndex];
                        }
                    }
                    return null;    // end of fraction collector device list reached
                }
            }
            return null;    // no fraction collector device found
        }

        private ICFFractionCollectorDevice CreateFractionCollectorDevice(IICMethod method, IICFractionCollector fractionCollector, IICDeviceDescription deviceDescription)
        {
            return new ICFFractionCollectorDevice(this, m_DDK, method, fractionCollector, deviceDescription);
        }

        private void CreateChannelDevicesForChmAuxMonSignals()
        {
            // Sized for every configured sub-channel, but only enabled ones get a device, packed
            // from slot 0. For example, channels [enabled, disabled, enabled] give devices in
            // slots 0 and 1 and a null in slot 2.
            m_MyChromSignalDevices = new ICFChromSignalDevice[m_SubChannels.Length];
            int iDevice = 0;
            foreach (SubChannel subChannel in m_SubChannels)
            {
                if (subChannel.IsEnabled == true)
                {
                    m_MyChromSignalDevices[iDevice] = Create2DChannelDevice(subChannel);
                    m_MyChromSignalDevices[iDevice].AsIChannel().SetOwner(m_SystemDevice.AsIDevice());
                    iDevice++;
                }
            }
        }

        private ICFChromSignalDevice Create2DChannelDevice(SubChannel channel)
        {
            // Each of the three lookups returns null when its ID has no match, so a channel can
            // have any combination of aux, chromatogram and monitor signal.
            IICSignalInfo signalInfoAux = FindSignalInfoAux(channel.AuxSignalID);
            IICSignalInfo signalInfoChm = FindSignalInfoChm(channel.ChmSignalID);
            IICMonitorSignalInfo signalInfoMon = FindSignalInfoMon(channel.MonitorSignalID);
            String strHid = String.Format(Agilent.ICF.Driver.Properties.Resources.HID_HelpText2DChannel);
            // Help text takes the monitor name first, then the chromatogram name, then the aux
            // name, and otherwise keeps the default resource text.
            if (signalInfoMon != null)
                strHid = String.Format(signalInfoMon.Name);
            else if (signalInfoChm != null)
                strHid = String.Format(signalInfoChm.Name);
            else if (signalInfoAux != null)
                strHid = String.Format(signalInfoAux.Name);
            // The value range and digits come from the configured sub-channel, not from the
            // framework signal info.
            ITypeDouble type = m_DDK.CreateDouble(channel.Minimum, channel.Maximum, channel.Digits);
            type.Unit = channel.Unit;
            IChannel detector = m_DDK.CreateChannel(channel.ChromeleonChannelName, strHid, type);
            // SignalFactor can not be assigned by yourself as its readonly value
            detector.SignalFactorProperty.Update(SignalFactor(
                channel.Minimum, channel.Maximum, channel.Factor));
            // Channels are hidden from the symbol table while the registry reports an
            // OqPqEditSession.
            detector.ExcludeFromSymbolTable = IsOqPqEditSession();
            // The device receives the three signal infos, the combined Chm_AuxSignalID, and the
            // same user factor used for the signal factor above.
            ICFChromSignalDevice device = new ICFChromSignalDevice(this, detector, signalInfoAux, signalInfoChm, signalInfoMon, channel.Chm_AuxSignalID, channel.Factor);
            return device;
        }

        private IICMonitorSignalInfo FindSignalInfoMon(string signalID)
        {
            // Monitor signal infos come from a fresh config object, while chromatogram and aux
            // infos come from the shared method object. All three lookups search linearly by ID
            // and return the first match.
            using (IICConfig config = new Config())
            {
                config.Configuration = ICFConfiguration;
                foreach (IICMonitorSignalInfo signalInfo in config.GetMonitorSignalInfos())
                {
                    if (signalInfo.ID == signalID)
                    {
                        return signalInfo;
                    }
                }
            }
            return null;
        }

        private IICSignalInfo FindSignalInfoChm(string signalID)
        {
            // Searches the current m_IcfMethod, so the result follows whatever method is loaded at
            // call time.
            foreach (IICSignalInfo signalInfo in m_IcfMethod.GetChromSignalInfos())
            {
                if (signalInfo.ID == signalID)
                {
                    return signalInfo;
                }
            }
            return null;
        }

        private IICSignalInfo FindSignalInfoAux(string signalID)
        {
            foreach (IICSignalInfo signalInfo in m_IcfMethod.GetAuxSignalInfos())
            {
                if (signalInfo.ID == signalID)
                {
                    return signalInfo;
                }
            }
            return null;
        }

        private double SignalFactor(double minimum, double maximum, double factor)
        {
            // Takes the larger absolute end of the range after applying the user factor and
            // divides it by 1073741824 (2^30). Example: minimum -10, maximum 100 and factor 2 give
            // max(200, 20) = 200, and 200 / 1073741824 is about 1.86e-7. MakeEquidistantInt32s
            // divides by this result to produce raw counts, and a zero range gives 0.
            double signalRange = Math.Max(
                Math.Abs(maximum * factor),
                Math.Abs(minimum * factor));
            double result = signalRange / 1073741824.0;
            return result;
        }

        private void CreateChannelDevicesForSpectrumSignals()
        {
            // Both arrays are sized by the total number of spectrum signal infos. DAD channels
            // fill one array with their own counter, FLD and other scan writers fill the other
            // with a second counter, and the remaining slots stay null.
            m_MySpectrumSignalDevices = new ICFSpectrumSignalForDADDevice[m_IcfMethod.GetSpectrumSignalInfos().Length];
            m_MyScanWriterDevices = new ScanWriterDevice[m_IcfMethod.GetSpectrumSignalInfos().Length];
            int iDevice = 0;
            int iScanDevice = 0;
            foreach (IICSpectrumSignalInfo signalInfo in m_IcfMethod.GetSpectrumSignalInfos())
            {
                SubScan scan = null;
                // Looks for an enabled entry with this signal ID in the spectra list, then in the
                // scans list. The scans loop always runs, so a matching enabled scan replaces a
                // spectrum match.
                foreach (SubScan s in m_SubSpectra)
                {
                    if (s.SpecSignalID == signalInfo.ID && s.IsEnabled == true)
                    {
                        scan = s;
                        break;
                    }
                }
                foreach (SubScan s in m_SubScans)
                {
                    if (s.SpecSignalID == signalInfo.ID && s.IsEnabled == true)
                    {
                        scan = s;
                        break;
                    }
                }
                // A signal with no enabled configuration entry gets no device.
                if (scan != null && scan.IsEnabled == true)
                {

                    // DAD signals become PDA channels, FLD signals become dedicated FLD scan
                    // writers, and any other role goes to the generic scan writer. At that point
                    // the generic writer accepts only MWD and VWD, since DAD and FLD were already
                    // handled here.
                    if (signalInfo.SignalSource.RoleID == "DAD")
                    {
                        ICFSpectrumSignalForDADDevice signal = CreateSpectrumSignalForDADDevice(scan, signalInfo);
                        if (signal != null)
                        {
                            m_MySpectrumSignalDevices[iDevice] = signal;
                            m_MySpectrumSignalDevices[iDevice].AsIPDAChannel().SetOwner(m_SystemDevice.AsIDevice());
                            iDevice++;
                        }
                    }
                    else if (signalInfo.SignalSource.RoleID == "FLD")
                    {
                        ICFSpectrumSignalForFLDDevice signal = CreateSpectrumSignalForFLDDevice(scan, signalInfo);
                        if (signal != null)
                        {
                            // The FLD device is stored in the scan writer array, so
                            // FindScanWriterDevice finds it together with the generic scan
                            // writers.
                            m_MyScanWriterDevices[iScanDevice] = signal;
                            m_MyScanWriterDevices[iScanDevice].AsIDevice().SetOwner(m_SystemDevice.AsIDevice());
                            iScanDevice++;
                        }
                    }
                    else
                    {
                        ScanWriterDevice scanWriter = CreateScanWriterDevice(scan, signalInfo);
                        if (scanWriter != null)
                        {
                            m_MyScanWriterDevices[iScanDevice] = scanWriter;
                            m_MyScanWriterDevices[iScanDevice].AsIDevice().SetOwner(m_SystemDevice.AsIDevice());
                            iScanDevice++;
                        }
                    }
                }
            }
        }

        internal void Update3DFieldProperties(String methodXml)
        {
            // Applies a method's spectral range to the DAD channels. A throwaway method object is
            // loaded with the given XML; for each configured device that has a DAD channel, the
            // From, To and Step values of its method resource update minimum wavelength, maximum
            // wavelength and bunch width. A value missing from the method passes null to Update.
            using (IICConfig config = new Config())
            {
                using (IICMethod method = new Method())
                {
                    method.SetDataService(m_driverData);
                    method.Configuration = ICFConfiguration;
                    method.Method = methodXml;
                    config.Configuration = ICFConfiguration;
                    foreach (IICDeviceDescription device in config.GetDeviceDescriptions())
                    {
                        // Devices without a DAD channel are skipped. The lookup matches on each
                        // channel's signal source device ID.
                        ICFSpectrumSignalForDADDevice channel = this.FindChannel3DForSignalSource(device.DeviceID);
                        if (channel != null)
                        {
                            IICResourcesProvider provider = method.GetResourcesProvider(device.DeviceID);
                            if (provider != null)
                            {
                                IICResources[] deviceResources = provider.GetResources();
                                foreach (IICResources resource in deviceResources)
                                {   // search resource descriptions for IICResourcePropertyDescription
                                    if (resource.ID == "method")
                                    {
                                        IICResourcePropertyDescription[] propDescrs = resource.Descriptions.GetPropertyDescriptions();
                                        foreach (IICResourcePropertyDescription propDescr in propDescrs)
                                        {   // now we have resource properties descriptions
                                            String propID = propDescr.ID;
                                            // compare also resource IDs against some awaited variety of values:
                                            //  SpectraAcquisition_From, SpectraAcquisition_Step
                                            //  SpectraAcquisition_To
                                            if (propID == "SpectraAcquisition_From")
                                            {
                                                double? value = ParseMethodValueAsDouble(method, device.DeviceID, propID);
                                                channel.AsIPDAChannel().MinimumWavelengthProperty.Update(value);
                                            }
                                            if (propID == "SpectraAcquisition_To")
                                            {
                                                double? value = ParseMethodValueAsDouble(method, device.DeviceID, propID);
                                                channel.AsIPDAChannel().MaximumWavelengthProperty.Update(value);
                                            }
                                            if (propID == "SpectraAcquisition_Step")
                                            {
                                                double? value = ParseMethodValueAsDouble(method, device.DeviceID, propID);
                                                channel.AsIPDAChannel().BunchWidthProperty.Update(value);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        internal void UpdateVolumeProperty(IICInjectionInfo2 injectionInfo, String methodXml)
        {
            // Returns without change when there is no injection info, no injection, or the
            // injection already specifies a volume. Only in the remaining case is the method's
            // Injection_Volume applied.
            if (injectionInfo == null)
            {
                return;
            }
            if (injectionInfo.Injection == null)
            {
                return;
            }
            if (injectionInfo.Injection.VolumeSpecified == true)
            {
                return;
            }
            
            using (IICConfig config = new Config())
            {
                using (IICMethod method = new Method())
                {
                    method.SetDataService(m_driverData);
                    method.Configuration = ICFConfiguration;
                    method.Method = methodXml;
                    ICFInjectorDevice injector = FindInjector();
                    // Without an injector device there is nothing to update.
                    if (injector == null)
                    {
                        return;
                    }
                    config.Configuration = ICFConfiguration;
                    // Every configured device is scanned, so if more than one device's method
                    // resource has Injection_Volume, the last one in description order sets the
                    // property.
                    foreach (IICDeviceDescription device in config.GetDeviceDescriptions())
                    {
                        IICResourcesProvider provider = method.GetResourcesProvider(device.DeviceID);
                        if (provider != null)
                        {
                            IICResources[] deviceResources = provider.GetResources();
                            foreach (IICResources resource in deviceResources)
                            {   // search resource descriptions for IICResourcePropertyDescription
                                if (resource.ID == "method")
                                {
                                    IICResourcePropertyDescription[] propDescrs = resource.Descriptions.GetPropertyDescriptions();
                                    foreach (IICResourcePropertyDescription propDescr in propDescrs)
                                    {   // now we have resource properties descriptions
                                        String propID = propDescr.ID;
                                        // compare also resource IDs against some awaited variety of values:
                                        //  Injection_Volume
                                        if (propID == "Injection_Volume")
                                        {
                                            double? value = ParseMethodValueAsDouble(method, device.DeviceID, propID);
                                            injector.InjectionVolumeProperty.Update(value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        internal double? ParseMethodValueAsDouble(IICMethod method, string deviceID, string resourceID)
        {
            // Reads a double-typed property from the first method resource that has it. Returns
            // null when the device has no resource provider, no method resource holds the
            // property, or the property is of another type.
            IICResourcesProvider provider = method.GetResourcesProvider(deviceID);
            if (provider != null)
            {
                IICResources[] deviceResources = provider.GetResources();
                foreach (IICResources resource in deviceResources)
                {   // search resource descriptions for IICResourcePropertyDescription
                    if (resource.ID != "method")
                    {   // we are only interested in method resource declarations
                        continue;
                    }
                    IICResourcePropertyValueEditable property;
                    IICResourceResult result;
                    if (resource.GetResourceProperty(resourceID, out property, out result) == true)
                    {
                        IICResourcePropertyValueDouble prop_v = property as IICResourcePropertyValueDouble;
                        if (prop_v != null)
                        {
                            double? value = prop_v.Value;
                            return value;
                        }
                    }
                }
            }
            return null;
        }

        internal String ParseMethodValueAsString(IICMethod method, string deviceID, string resourceID)
        {
            // Same lookup as ParseMethodValueAsDouble, but for string-typed properties.
            IICResourcesProvider provider = method.GetResourcesProvider(deviceID);
            if (provider != null)
            {
                IICResources[] deviceResources = provider.GetResources();
                foreach (IICResources resource in deviceResources)
                {   // search resource descriptions for IICResourcePropertyDescription
                    if (resource.ID != "method")
                    {   // we are only interested in method resource declarations
                        continue;
                    }
                    IICResourcePropertyValueEditable property;
                    IICResourceResult result;
                    if (resource.GetResourceProperty(resourceID, out property, out result) == true)
                    {
                        IICResourcePropertyValueString prop_v = property as IICResourcePropertyValueString;
                        if (prop_v != null)
                        {
                            String value = prop_v.Value;
                            return value;
                        }
                    }
                }
            }
            return null;
        }

        internal String ParseConfigValueAsString(IICConfig config, string deviceID, string resourceID)
        {
            // Same pattern, but against the config object and its config resource instead of the
            // method resource.
            IICResourcesProvider provider = config.GetResourcesProvider(deviceID);
            if (provider != null)
            {
                IICResources[] deviceResources = provider.GetResources();
                foreach (IICResources resource in deviceResources)
                {   // search resource descriptions for IICResourcePropertyDescription
                    if (resource.ID != "config")
                    {   // we are only interested in config resource declarations
                        continue;
                    }
                    IICResourcePropertyValueEditable property;
                    IICResourceResult result;
                    if (resource.GetResourceProperty(resourceID, out property, out result) == true)
                    {
                        IICResourcePropertyValueString prop_v = property as IICResourcePropertyValueString;
                        if (prop_v != null)
                        {
                            String value = prop_v.Value;
                            return value;
                        }
                    }
                }
            }
            return null;
        }

        internal void ParseMethodResource(IICMethod method, string deviceID, string resourceID, out double? value, out int? digits, out double? min, out double? max, out String unit)
        {
            // The outputs describe the property's default, not a method's current value: value,
            // decimal places and limits come from the property description. All outputs start as
            // null or empty and stay that way when the device is not configured or the property is
            // not found.
            value = null;
            digits = null;
            min = null;
            max = null;
            unit = String.Empty;

            bool foundSourceRole = false;
#region bTrack 650
            // A fresh config object confirms the device ID exists before the method's resource
            // provider is consulted.
            using (IICConfig config = new Config())
            {
                config.Configuration = ICFConfiguration;
                foreach (IICDeviceDescription device in config.GetDeviceDescriptions())
                {
                    if (device.DeviceID == deviceID)
                    {
                        foundSourceRole = true;
                    }
                }
            }
#endregion
            if (foundSourceRole == false)
            {
                return;
            }
            IICResourcesProvider provider = method.GetResourcesProvider(deviceID);
            if (provider != null)
            {
                IICResources[] deviceResources = provider.GetResources();
                foreach (IICResources resource in deviceResources)
                {   // search resource descriptions for IICResourcePropertyDescription
                    if (resource.ID != "method")
                    {   // we are only interested in method resource declarations
                        continue;
                    }
                    IICResourcePropertyDescription[] propertyDescriptions = resource.Descriptions.GetPropertyDescriptions();
                    foreach (IICResourcePropertyDescription property in propertyDescriptions)
                    {
                        if (property.ID == resourceID)
                        {
                            IICResourcePropertyDefault prop = property.Default;
                            String valueString = ResourceParser.GetValueText(property, prop.CreateDefaultValue(), false);
                            String valueStringUnit = ResourceParser.GetValueText(property, prop.CreateDefaultValue(), true);
                            value = ResourceParser.GetValueAsDouble(prop.CreateDefaultValue());
                            digits = ResourceParser.GetDecimalPlaces(property.FormattingInfos);
                            IICResourcePropertyContraint[] constraints = property.Constraints;
                            // Int and double limits both set min and max. If several limit
                            // constraints exist, the last one processed wins.
                            foreach (IICResourcePropertyContraint constraint in constraints)
                            {
                                if (constraint is IICResourcePropertyLimit)
                                {
                                    if (constraint is IICResourcePropertyLimitInt)
                                    {
                                        min = ((IICResourcePropertyLimitInt)constraint).MinValue;
                                        max = ((IICResourcePropertyLimitInt)constraint).MaxValue;
                                    }
                                    else if (constraint is IICResourcePropertyLimitDouble)
                                    {
                                        min = ((IICResourcePropertyLimitDouble)constraint).MinValue;
                                        max = ((IICResourcePropertyLimitDouble)constraint).MaxValue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private ICFSpectrumSignalForDADDevice CreateSpectrumSignalForDADDevice(SubScan scan, IICSpectrumSignalInfo signalInfo)
        {
            // Builds a PDA channel for a DAD spectrum signal from the limits in the default
            // method's From, To and Step descriptions, not from the values of a running method.
            if (signalInfo.SignalSource.RoleID != "DAD")
                return null;
            string strHid = String.Format(signalInfo.Name);
            using (IICMethod method = new Method())
            {
                method.SetDataService(m_driverData);
                method.Configuration = ICFConfiguration;
                method.Method = method.DefaultMethod;

                double? value = null, minFrom = null, maxFrom = null, minTo = null, maxTo = null, minStep = null, maxStep = null;
                int? digitsFrom, digitsTo, digitsStep;
                String unitFrom = String.Empty, unitTo = String.Empty, unitStep = String.Empty;
#region bTrack 650
                ParseMethodResource(method, signalInfo.SignalSource.DeviceID, "SpectraAcquisition_From", out value, out digitsFrom, out minFrom, out maxFrom, out unitFrom);
#endregion
                ParseMethodResource(method, signalInfo.SignalSource.DeviceID, "SpectraAcquisition_To", out value, out digitsTo, out minTo, out maxTo, out unitTo);
#region bTrack 650
                ParseMethodResource(method, signalInfo.SignalSource.DeviceID, "SpectraAcquisition_Step", out value, out digitsStep, out minStep, out maxStep, out unitStep);
                // A missing lower From limit, upper To limit, From or To digits, or lower Step
                // limit aborts with a warning and no device. Differing units do the same.
                if (minFrom == null || maxTo == null || digitsFrom == null || digitsTo == null || unitFrom != unitTo || minStep == null)
                {
                    string strErr = String.Format(Agilent.ICF.Driver.Properties.Resources.ERR_Determine3DWavelengthRange, signalInfo.Name);
                    m_DDK.AuditMessage(AuditLevel.Warning, strErr);
                    return null;
                }
                // The wavelength type spans the lower From limit to the upper To limit and uses
                // the larger of the two digit counts.
                ITypeDouble type = m_DDK.CreateDouble((double)minFrom, (double)maxTo, Math.Max((int)digitsFrom, (int)digitsTo));
#endregion
                type.Unit = unitFrom;
                // The point count is the span divided by the smallest step, plus one, truncated.
                // From 190, To 950 and step 2 give 381, and the buffer is raised to its minimum of
                // 1024. A step of 0.5 over the same span gives 1521, which is used as is.
                int iCount = (int)(((double)maxTo - (double)minFrom) / (double)minStep + 1.0);
                int iBufferSize = iCount;
                if (iBufferSize < 1024)
                    iBufferSize = 1024;

                IPDAChannel detector = m_DDK.CreatePDAChannel(scan.ChromeleonChannelName, strHid, type, type, type, type, iBufferSize, PDAWriteMode.SumOfProducts);
                // Changes to reference wavelength and bandwidth are kept out of the audit trail.
                detector.ReferenceBandwidthProperty.AuditLevel = AuditLevel.None;
                detector.ReferenceWavelengthProperty.AuditLevel = AuditLevel.None;
                ICFSpectrumSignalForDADDevice device = new ICFSpectrumSignalForDADDevice(this, detector, signalInfo);
                return device;
            }
        }

        private ICFSpectrumSignalForFLDDevice CreateSpectrumSignalForFLDDevice(SubScan scan, IICSpectrumSignalInfo signalInfo)
        {
            // Returns null for any role other than FLD. The signal factor comes from the
            // configured scan range and user factor.
            if (signalInfo.SignalSource.RoleID != "FLD")
                return null;
            String strName = String.Format(signalInfo.Name);
            ICFSpectrumSignalForFLDDevice scanWriter = new ICFSpectrumSignalForFLDDevice(this, m_DDK, scan.ChromeleonChannelName, strName, signalInfo, SignalFactor(scan.Minimum, scan.Maximum, scan.Factor), scan.Factor);
            return scanWriter;
        }

        private ScanWriterDevice CreateScanWriterDevice(SubScan scan, IICSpectrumSignalInfo signalInfo)
        {// FLD handled elsewhere, do not warn for that
            // Roles other than DAD, MWD, FLD and VWD are rejected with a warning naming the signal
            // and its role.
            if (signalInfo.SignalSource.RoleID != "DAD" && signalInfo.SignalSource.RoleID != "MWD" && 
                signalInfo.SignalSource.RoleID != "FLD" && signalInfo.SignalSource.RoleID != "VWD")
            {
                string strErr = String.Format(Agilent.ICF.Driver.Properties.Resources.ERR_ScanDataNotSupported, signalInfo.Name, signalInfo.SignalSource.RoleName);
                m_DDK.AuditMessage(AuditLevel.Warning, strErr);
                return null;
            }
#region bTrack 650
            // Only scans whose X axis title is "nm" are accepted; any other title gives a warning
            // and no device.
            if (signalInfo.XAxisTitle != "nm")
            {
                string strErr = String.Format(Agilent.ICF.Driver.Properties.Resources.ERR_ScanDataWrongUnit,
                    signalInfo.Name, signalInfo.XAxisTitle);
                m_DDK.AuditMessage(AuditLevel.Warning, strErr);
                return null;
            }
            String strName = String.Format(signalInfo.Name);
            ScanWriterDevice scanWriter = new ScanWriterDevice(this, m_DDK, scan.ChromeleonChannelName, strName, signalInfo,
                SignalFactor(scan.Minimum, scan.Maximum, scan.Factor), scan.Factor);
            return scanWriter;
#endregion
        }

        /// <summary>
        /// Determine when driver company creates product, will chromeleon automatically enter edit mode?
        /// </summary>
        internal Boolean IsOqPqEditSession()
        {
            // Registry.GetValue returns the default 0 when the value is missing and null when the
            // key is missing. A value that is not an integer makes the cast throw. Any non-zero
            // value counts as an active session.
            Object o = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Mivotor\Chromeleon\Pgm Editor", "OqPqEditSession", 0);
            if (o == null)
                return false;
            int i = (int)o;
            return i != 0;
        }

        internal ICFInjectorDevice FindInjector()
        {
            // Returns slot 0, which can still be null if no description matched a method injector.
            if (InjectorPresent == true)
            {
                return m_MyInjectorDevices[0];
            }
            return null;
        }

        internal bool InjectorPresent
        {
            // True whenever an injector slot exists, even if no injector device was created in it.
            get { return m_MyInjectorDevices.Length >= 1; }
        }

        internal ICFFractionCollectorDevice[] FractionCollectors()
        {
            return m_MyFractionCollectorDevices;
        }

        internal ICFFractionCollectorDevice FindFractionCollector(String deviceID)
        {
            // Searches the filled slots linearly by device ID and returns null when none matches.
            foreach (ICFFractionCollectorDevice fractionCollectorDev in m_MyFractionCollectorDevices)
            {
                if (fractionCollectorDev != null && fractionCollectorDev.DeviceID == deviceID)
                {
                    return fractionCollectorDev;
                }
            }
            return null;
        }

        // defined in interface IDriver
        void IDriver.Connect()
        {
            // Check that the configuration has the correct version
            if (m_ConfigVersion != DriverVersion)
            {
                // A configuration version different from DriverVersion is audited as critical, but
                // connecting continues.
                m_SystemDevice.AsIAuditTrailProcessor().AuditMessage(AuditLevel.Critical, String.Format(Agilent.ICF.Driver.Properties.Resources.ERR_DriverVersion, DriverVersion, m_ConfigVersion));
            }

            // Locks the control object, the same monitor that both worker threads hold around
            // their control calls.
            lock (Control)
            {
                m_SystemDevice.OfflineStatus = Control.UploadStatus();
            }

            // connect to SignalServer
            ICFInitialize();

            // the generated devices already created the channels
            if (!m_SystemDevice.OnConnect())
            {   // clean up, terminate and disconnect
                // If the system device refuses to connect, it is disconnected again and Connect
                // throws, so no worker thread is started.
                m_SystemDevice.OnDisconnect();
                throw new Exception(Agilent.ICF.Driver.Properties.Resources.ERR_Connect);
            }

            // Worker threads start only after all devices are connected; their keep-going flags
            // are set before they are started.
            m_keepgoingStatusPollThread = true;
            m_keepgoingManualAcquisitionThread = true;
            m_StatusPollThread = new Thread(StatusPollThreadBody); // create worker thread
            m_StatusPollThread.Name = "ICFDriver.StatusPollThread";
            m_StatusPollThread.Start();

            m_ManualAcquisitionThread = new Thread(ManualAcquisitionThreadBody); // create worker thread
            m_ManualAcquisitionThread.Name = "ICFDriver.ManualAcquisitionThread";
            m_ManualAcquisitionThread.Start();

            // Injectors and fraction collectors are connected only after both worker threads are
            // running, and only filled slots are connected.
            foreach (ICFInjectorDevice injectorDev in m_MyInjectorDevices)
            {
                if (injectorDev != null)
                {
                    injectorDev.OnConnect();
                }
            }
            foreach (ICFFractionCollectorDevice fractionCollectorDev in m_MyFractionCollectorDevices)
            {
                if (fractionCollectorDev != null)
                {
                    fractionCollectorDev.OnConnect();
                }
            }
        }

        // defined in interface IDriver
        void IDriver.Disconnect()
        {
            // Each worker is stopped by clearing its flag and then joined. The join is skipped
            // when Disconnect runs on that worker itself, because a thread joining itself would
            // never return. Connect must have created both threads, and a join can wait out a
            // worker's current one-second sleep.
            m_keepgoingManualAcquisitionThread = false;
            if (Thread.CurrentThread != m_ManualAcquisitionThread)
            {
                m_ManualAcquisitionThread.Join();
            }

            m_keepgoingStatusPollThread = false;
            if (Thread.CurrentThread != m_StatusPollThread)
            {
                m_StatusPollThread.Join();
            }

            // Framework communication ends only after both workers have stopped calling the
            // control.
            ICFTerminate();
            m_SystemDevice.OnDisconnect();
        }

        // defined in interface IDriver
        void IDriver.Exit()
        {
            // end of singleton object for this instrument on application exit
            if (m_IcfControl != null)
            {
                // received events are ignored after exit
                m_IcfControl.ConnectionStateEvent -= OnConnectionState;
                m_IcfControl.ErrorStateEvent -= OnErrorState;
                m_IcfControl.InstrumentNotificationEvent -= OnInstrumentNotification;
                m_IcfControl.ReadyStateEvent -= OnReadyState;
                m_IcfControl.RunStateEvent -= OnRunState;
                m_IcfControl.AdHocRunStart -= OnAdHocRunStart;
                m_IcfControl.ControlAbort -= OnControlAbort;
                // Disposal runs control, then pretreatment, then method. Each reference is nulled
                // so that a repeated Exit skips it.
                m_IcfControl.Dispose();
                m_IcfControl = null;
            }
            if (m_IcfPretreatment != null)
            {
                m_IcfPretreatment.Dispose();
                m_IcfPretreatment = null;
            }
            if (m_IcfMethod != null)
            {
                m_IcfMethod.Dispose();
                m_IcfMethod = null;
            }

            if (m_mutex != null)
            {
                // The mutex handle is closed and nulled, so a repeated Exit skips this step as
                // well.
                m_mutex.Close();
                m_mutex = null;
            }
        }

        // connect to remote method services
        private void ICFInitialize()
        {
            // initialize communictions with ICF
            if (m_IcfControl != null)
            {
                // Skipped when Init never created the control; m_isConnected is set either way.
                m_IcfControl.Initialize();
            }
            m_isConnected = true;
        }

        private void ICFTerminate()
        {
            if (m_IcfControl != null)
            {
                m_IcfControl.Terminate();
            }
            m_isConnected = false;
        }

        public void ErrorDisconnect()
        {
            // Called by the worker threads after an exception: it ends framework communication,
            // disconnects the system device and asks the DDK to disconnect the driver.
            ICFTerminate();
            m_SystemDevice.OnDisconnect();
            m_DDK.Disconnect();
        }

        /// <summary>
        /// Custom SendReceive
        /// </summary>
        /// <param name="cmDDK"></param>
        /// <param name="inputString">
        /// ("GetDataDictionaryInit") - get driver data dictionary file size and length
        /// ("GetDataDictionary") - get driver data dictionary file content in parts
        /// ("SetDataDictionary#<xml file contents>") - set driver data dictionary file, delivered in parts
        /// ("SetDataDictionaryDone") - set of driver data dictionary file is now done
        /// ("AutoconfigPlainIP#<ipaddr>#<user name>") -
        ///     automatic configuration for communications with instrument online
        /// ("AutoconfigXml#<user name>#<xml stuff>") - automatic configuration for communications with instrument online
        /// </param>
        /// <param name="outputString"></param>
        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            // default result
            outputString = String.Empty;

            // Splitting on '#' puts the command in tokens[0] and its arguments after it;
            // 'AutoconfigPlainIP#<ip>#<user>' gives three tokens.
            string[] tokens = inputString.Split(StrSep.ToCharArray());

            // What message are we dealing with?
            string strMsg = tokens[0];
            // Every failure, including unknown commands and file errors, is returned as
            // 'Exception:' plus the message instead of being thrown.
            try
            {
                switch (strMsg)
                {
                    case StrGetDataDictionaryInit:
                        {   // read data dictionary file, store it into memory
                            string strApplPath;
                            strApplPath = Assembly.GetExecutingAssembly().Location;
                            strApplPath = Path.GetDirectoryName(strApplPath);
                            string strFile = Path.Combine(strApplPath, "DriverDataDictionary.xml");
                            // Reads the whole file into the transfer buffer, replacing anything
                            // left from an unfinished transfer.
                            m_dataDictionary = File.ReadAllText(strFile);
                            outputString = "ok";
                        }
                        break;
                    case StrGetDataDictionary:
                        {   // continue with sending of parts of file content to the client
                            // Example: a 45000-character file is sent as 19999 characters plus
                            // '~', then again 19999 plus '~', and the remaining 5002 in one chunk
                            // that empties the buffer. A text of exactly 20000 characters also
                            // takes the split path and leaves one character for the next call.
                            if (m_dataDictionary.Length < MaxPartLength)
                            {
                                outputString = m_dataDictionary;            // send in one chunk as long as we can
                                m_dataDictionary = String.Empty;            // forget string - to make it ready for another downlaod
                            }
                            else
                            {
                                outputString = m_dataDictionary.Substring(0, MaxPartLength - 1) + StrContinuationChar;
                                m_dataDictionary = m_dataDictionary.Substring(MaxPartLength - 1);
                            }
                        }
                        break;
                    case StrSetDataDictionary:
                        {   // receive next part of data, pass it to the array
                            // Removes everything up to and including the first '#'. Unlike the
                            // token split, this keeps any '#' inside the XML part.
                            string xmlPart = inputString.Remove(0, inputString.IndexOf(StrSep) + 1);
                            // A trailing '~' marks a non-final part and is stripped; without it
                            // the part is appended unchanged. The buffer keeps growing until
                            // SetDataDictionaryDone writes it.
                            if (xmlPart.EndsWith(StrContinuationChar))
                            {   // remove continuation character
                                string newPart = xmlPart.Substring(0, xmlPart.Length - StrContinuationChar.Length);
                                m_dataDictionary = m_dataDictionary + newPart;
                            }
                            else
                            {   // xml string did not have continuation character, this should be the last part of the file
                                m_dataDictionary = m_dataDictionary + xmlPart;
                            }
                            outputString = "ok";
                        }
                        break;
                    case StrSetDataDictionaryDone:
                        {   // write data dictionary file from memory content to file system
                            string strApplPath;
                            strApplPath = Assembly.GetExecutingAssembly().Location;
                            strApplPath = Path.GetDirectoryName(strApplPath);
                            string strFile = Path.Combine(strApplPath, "DriverDataDictionary.xml");
                            // Overwrites the dictionary file beside the assembly with the
                            // collected parts, then clears the buffer.
                            File.WriteAllText(strFile, m_dataDictionary);
                            m_dataDictionary = String.Empty;    // done
                            outputString = "ok";
                        }
                        break;

                    case StrAutoconfigPlainIP:
                        {
                            // Autoconfiguration is refused while connected, and needs at least an
                            // IP and a user name.
                            if (m_isConnected == true)
                            {
                                throw new Exception(Agilent.ICF.Driver.Properties.Resources.ERR_InstrumentIsConnected);
                            }
                            if (tokens.Length < 3)
                            {
                                throw new Exception(Agilent.ICF.Driver.Properties.Resources.ERR_InsufficientArguments);
                            }
                            using (var AutoConfigProvider = new AutoConfiguration())
                            {
                                if (m_driverData == null)
                                {   // driver was not initialised, create the data service now
                                    string strApplPath = Assembly.GetExecutingAssembly().Location;
                                    strApplPath = Path.GetDirectoryName(strApplPath);
                                    m_driverData = new DriverData(strApplPath);
                                }
                                m_driverData.SetUserInfo(tokens[2]);
                                m_driverData.SetInstrumentInfo(MyInstrumentName());
                                AutoConfigProvider.SetDataService(m_driverData);
                                AutoConfigProvider.EndInit();
                                // One default info is built per description. Only the first
                                // parameter of the first info's connection gets the IP from
                                // tokens[1], so at least one description must exist.
                                IICAutoConfigInfoDescription[] configurationInfoDescriptions = AutoConfigProvider.GetAutoConfigInfoDescriptions();
                                IICAutoConfigInfo[] configurationInfos = new IICAutoConfigInfo[configurationInfoDescriptions.Length];
                                for (int i = 0; i < configurationInfoDescriptions.Length; i++)
                                {
                                    configurationInfos[i] = configurationInfoDescriptions[i].GetDefaultValue();
                                }
                                configurationInfos[0].ConnectionInfo.Parameters[0].Value = tokens[1];
                                // The provider's result string becomes the reply.
                                outputString = AutoConfigProvider.ExecuteAutoConfiguration(configurationInfos);
                            }
                        }
                        break;

                    case StrAutoconfigXml:
                        {
                            if (m_isConnected == true)
                            {
                                throw new Exception(Agilent.ICF.Driver.Properties.Resources.ERR_InstrumentIsConnected);
                            }
                            if (tokens.Length < 3)
                            {
                                throw new Exception(Agilent.ICF.Driver.Properties.Resources.ERR_InsufficientArguments);
                            }
                            using (var AutoConfigProvider = new AutoConfiguration())
                            {
                                if (m_driverData == null)
                                {   // driver was not initialised, create the data service now
                                    string strApplPath = Assembly.GetExecutingAssembly().Location;
                                    strApplPath = Path.GetDirectoryName(strApplPath);
                                    m_driverData = new DriverData(strApplPath);
                                }
                                string configString = string.Empty;
                                // Tokens from index 2 onward are concatenated with no separator,
                                // so the XML reaches the provider without its '#' characters.
                                for (int i = 2; i < tokens.Length; i++)
                                {
                                    configString += tokens[i];
                                }
                                // Here the user name is tokens[1], the reverse of the plain IP
                                // form.
                                m_driverData.SetUserInfo(tokens[1]);
                                m_driverData.SetInstrumentInfo(MyInstrumentName());
                                AutoConfigProvider.SetDataService(m_driverData);
                                AutoConfigProvider.EndInit();
                                outputString = AutoConfigProvider.ExecuteAutoConfiguration(configString);
                            }
                        }
                        break;

                    default:
                        throw new Exception(Agilent.ICF.Driver.Properties.Resources.ERR_UnknownSendReceive);
                }
            }
            catch (Exception ex)
            {
                outputString = "Exception:" + ex.Message;
            }
        }

        private void GetXmlConfiguration()
        {
            XmlDocument xRdr = new XmlDocument();
            xRdr.LoadXml(m_Configuration);
            // Device Name, Driver Version and ICF Configuration are required. If one is missing,
            // SelectSingleNode returns null and reading InnerText throws.
            m_DeviceName = xRdr.SelectSingleNode("Configuration/Driver/Device[@name=\"MainDevice\"]/Parameter[@name=\"Device Name\"]").InnerText;

            XmlNode node = xRdr.SelectSingleNode("Configuration/Driver/Device[@name=\"MainDevice\"]/Parameter[@name=\"Allow Offline\"]");
            if (node != null)
            {
                // Allow Offline is optional. When present, bool.Parse accepts only true or false
                // in any letter case and throws on other text; when absent, the previous value
                // stays.
                m_AllowOffline = bool.Parse(node.InnerText);
            }

            node = xRdr.SelectSingleNode("Configuration/Driver/Device[@name=\"MainDevice\"]/Parameter[@name=\"Request 3D License\"]");
            if (node == null)
            {   // not existing, so will be false
                m_Request3dLicense = false;
            }
            else
            {   // existing, true only if set to "true"
                // Unlike Allow Offline, only the exact lowercase text 'true' counts here.
                m_Request3dLicense = node.InnerText == "true" ? true : false;
            }

            node = xRdr.SelectSingleNode("Configuration/Driver/Device[@name=\"MainDevice\"]/Parameter[@name=\"Inject Response Input Port Name\"]");
            // An absent or empty port leaves the previous value, which starts out null.
            if (node != null && String.IsNullOrEmpty(node.InnerText) == false)
            {   // existing and not empty
                m_InjectResponseInputPortName = node.InnerText;
            }

            node = xRdr.SelectSingleNode("Configuration/Driver/Parameter[@name=\"Driver Version\"]");
            m_ConfigVersion = node.InnerText;
            node = xRdr.SelectSingleNode("Configuration/Driver/Parameter[@name=\"ICF Configuration\"]");
            m_IcfConfiguration = node.InnerText;

            #region bTrack 650
            // Each list is rebuilt from scratch in document order, so an empty list yields an
            // empty array rather than null.
            XmlNodeList list = xRdr.SelectNodes("Configuration/Driver/SubDevices/Device");
            m_SubDevices = new SubDevice[list.Count];
            int i = 0;
            foreach (XmlNode node0 in list)
            {
                m_SubDevices[i] = new SubDevice(node0);
                i++;
            }
            #endregion

            XmlNodeList list2 = xRdr.SelectNodes("Configuration/Driver/Channels/Channel");
            m_SubChannels = new SubChannel[list2.Count];
            i = 0;
            foreach (XmlNode node2 in list2)
            {
                m_SubChannels[i] = new SubChannel(node2);
                i++;
            }
            XmlNodeList list3 = xRdr.SelectNodes("Configuration/Driver/Spectra/Spectrum");
            m_SubSpectra = new SubScan[list3.Count];
            i = 0;
            foreach (XmlNode node3 in list3)
            {
                m_SubSpectra[i] = new SubScan(node3);
                i++;
            }
            XmlNodeList list4 = xRdr.SelectNodes("Configuration/Driver/Scans/Scan");
            m_SubScans = new SubScan[list4.Count];
            i = 0;
            foreach (XmlNode node4 in list4)
            {
                m_SubScans[i] = new SubScan(node4);
                i++;
            }
        }

        internal double? StopTimeFromMethod(IRunContext rc, string deviceID)
        {
            try
            {
                // Attaches driver custom data to the run context on first use. If CustomData holds
                // another type, the cast yields null, and the catch turns the resulting error into
                // a null result.
                if (rc.CustomData == null)
                {
                    rc.CustomData = new ICFDriverCustomData();
                }
                ICFDriverCustomData customData = rc.CustomData as ICFDriverCustomData;
                IICMethod method = customData.SystemDeviceCustomData.ResolvedMethod;
                if(method == null)
                {
                    return null;
                }

                // A StopTime_Mode of 'Set' takes StopTime_Time from the method. Any other mode,
                // including a missing one, uses the method runtime divided by 60, so a runtime of
                // 1800 gives 30.
                string modeSetting = ParseMethodValueAsString(method, deviceID, "StopTime_Mode");
                if (modeSetting == "Set")
                {
                    double? value = ParseMethodValueAsDouble(method, deviceID, "StopTime_Time");
                    return value;
                }
                else
                {
                    return method.Runtime / 60.0;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal bool AllowOffline
        {
            get { return m_AllowOffline; }
        }

        internal bool RequireOnline
        {
            // Always the opposite of AllowOffline.
            get { return m_AllowOffline == false; }
        }

        public IICControl Control
        {
            // Besides giving access to the control, this object is the lock used by Connect and
            // both worker threads.
            get { return m_IcfControl; }
        }

        public string ICFConfiguration
        {
            get { return m_IcfConfiguration; }
        }

        internal IAuditTrailProcessor FindDevice(String deviceID)
        {
            // Searches generic, injector and fraction collector devices in that order. When no ID
            // matches, it falls back to the system device's audit processor.
            foreach (ICFGenericDevice dev in m_MyGenericDevices)
            {
                if (dev != null && dev.DeviceID == deviceID)
                {
                    return dev.AsIAuditTrailProcessor();
                }
            }
            foreach (ICFInjectorDevice dev in m_MyInjectorDevices)
            {
                if (dev != null && dev.DeviceID == deviceID)
                {
                    return dev.AsIAuditTrailProcessor();
                }
            }
            foreach (ICFFractionCollectorDevice dev in m_MyFractionCollectorDevices)
            {
                if (dev != null && dev.DeviceID == deviceID)
                {
                    return dev.AsIAuditTrailProcessor();
                }
            }
            return m_SystemDevice.AsIAuditTrailProcessor();
        }

        internal ICFChromSignalDevice FindChannel2DAux(IICSignalInfo signalInfo)
        {
            return FindChannel2DAux(signalInfo.ID);
        }

        internal ICFChromSignalDevice FindChannel2DAux(String signalID)
        {
            foreach (ICFChromSignalDevice dev in m_MyChromSignalDevices)
            {
                if (dev != null && dev.AuxID == signalID)
                {
                    return dev;
                }
            }
            return null;
        }

        internal ICFChromSignalDevice FindChannel2DChm(IICSignalInfo signalInfo)
        {
            return FindChannel2DChm(signalInfo.ID);
        }

        internal ICFChromSignalDevice FindChannel2DChm(String signalID)
        {
            // Matches either the chromatogram signal ID or the peak detector ID and returns the
            // first channel that has either.
            foreach (ICFChromSignalDevice dev in m_MyChromSignalDevices)
            {
                if (dev != null)
                {
                    if (dev.ChmID == signalID)
                    {
                        return dev;
                    }
                    if (dev.PeakDetectorID == signalID)
                    {
                        return dev;
                    }
                }
            }
            return null;
        }

        internal ICFChromSignalDevice FindChannel2DChm(String deviceID, int indexWithinDevice)
        {
            // Returns the n-th channel, counting from 0, whose chromatogram signal comes from the
            // given device. With channels for devices A, B, A and index 1, the first A only
            // decrements the index, B is skipped, and the third channel is returned.
            foreach (ICFChromSignalDevice dev in m_MyChromSignalDevices)
            {
                if (dev != null)
                {
                    IICSignalInfo chmInfo = dev.SignalInfoChm();
                    if (chmInfo != null && chmInfo.SignalSource.DeviceID == deviceID)
                    {
                        if (indexWithinDevice == 0)
                        {
                            return dev;
                        }
                        else
                        {
                            indexWithinDevice--;
                        }
                    }
                }
            }
            return null;
        }

        internal ICFChromSignalDevice FindChannel2DMon(String signalID)
        {
            // The manual acquisition thread uses this to route each monitor sample.
            foreach (ICFChromSignalDevice dev in m_MyChromSignalDevices)
            {
                if (dev != null && dev.MonID == signalID)
                {
                    return dev;
                }
            }
            return null;
        }

        internal ICFSpectrumSignalForDADDevice FindChannel3D(IICSpectrumSignalInfo signalInfo)
        {
            return FindChannel3DForSignalID(signalInfo.ID);
        }

        internal ICFSpectrumSignalForDADDevice FindChannel3DForSignalID(String signalID)
        {
            foreach (ICFSpectrumSignalForDADDevice dev in m_MySpectrumSignalDevices)
            {
                if (dev != null && dev.ID == signalID)
                {
                    return dev;
                }
            }
            return null;
        }

        internal ICFSpectrumSignalForDADDevice FindChannel3DForSignalSource(String deviceID)
        {
            // Returns the first DAD channel whose signal source is the given device;
            // Update3DFieldProperties relies on it.
            foreach (ICFSpectrumSignalForDADDevice dev in m_MySpectrumSignalDevices)
            {
                if (dev != null && dev.SignalSource.DeviceID == deviceID)
                {
                    return dev;
                }
            }
            return null;
        }

        internal String FindPeakDetectorIDForSignalID(String signalID)
        {
            // Returns the peak detector ID of the first generic device whose prefix starts the
            // given signal ID. An empty prefix matches any ID.
            foreach (ICFGenericDevice dev in m_MyGenericDevices)
            {
                if (dev != null && signalID.StartsWith(dev.PrefixForSignalID) == true)
                {
                    return dev.PeakDetectorID;
                }
            }
            return null;
        }

        internal ScanWriterDevice FindScanWriterDevice(IICSpectrumSignalInfo signalInfo)
        {
            foreach (ScanWriterDevice dev in m_MyScanWriterDevices)
            {
                if (dev != null && dev.ID == signalInfo.ID)
                {
                    return dev;
                }
            }
            return null;
        }

        internal bool CanRunSample
        {
            get { return m_SystemDevice.CanRunSample; }
        }

        #region event handlers

        private void OnConnectionState(object sender, ConnectionStateEventArgs eventArgs)
        {
            // Each framework event handler forwards its state to the system device. They are
            // subscribed in InternalInit and removed in Exit.
            m_SystemDevice.OnConnectionState(eventArgs.State);
        }

        private void OnErrorState(object sender, ErrorStateEventArgs eventArgs)
        {
            m_SystemDevice.OnErrorState(eventArgs.State);
        }

        private void OnInstrumentNotification(object sender, InstrumentNotificationEventArgs eventArgs)
        {
            // The system device sees every notification first. Configuration, method and
            // pretreatment notifications are then also processed here.
            m_SystemDevice.OnInstrumentNotification(eventArgs.Notification);
            AuditTrailHelper helper = new AuditTrailHelper(m_SystemDevice);
            switch (eventArgs.Notification)
            {
                case InstrumentNotification.Configuration:  // one or more connected instrument modules have notified a config change
                    {
                        ForwardConfigurationChange(eventArgs.NotificationXml);
                    }
                    break;

                case InstrumentNotification.Method:         // method was edited on the instrument
                    {
                        // The uploaded method is audited against the current one and applied to
                        // the DAD channels before it replaces the current method, because the
                        // audit compares old and new text.
                        String strNetUploadMethod = Control.UploadMethod();
                        helper.ShowMethodAuditTrail(m_IcfConfiguration, m_IcfMethod.Method, strNetUploadMethod);
                        Update3DFieldProperties(strNetUploadMethod);
                        m_IcfMethod.Method = strNetUploadMethod;
                    }
                    break;

                case InstrumentNotification.Pretreatment:   // pretreatment was edited on the instrument
                    {
                        // Same order for pretreatment: audit against the old text first, then
                        // replace it.
                        String strNetUploadPretreatment = Control.UploadPretreatment();
                        helper.ShowPretreatmentAuditTrail(m_IcfConfiguration, m_IcfPretreatment.Pretreatment, strNetUploadPretreatment);
                        m_IcfPretreatment.Pretreatment = strNetUploadPretreatment;
                    }
                    break;

                default:    // InstrumentNotification.GeneralMessages:
                    {   ;   // nothing to do
                    }
                    break;

            }
        }

        private void ForwardConfigurationChange(String newConfiguration)
        {
            // Audits the difference between the current and new configuration, records the new one
            // on the system device, and pushes it into the control, method and pretreatment
            // objects. Only then does it replace m_IcfConfiguration, which the audit compared
            // against.
            AuditTrailHelper helper = new AuditTrailHelper(m_SystemDevice);
            helper.ShowConfigAuditTrail(m_IcfConfiguration, newConfiguration);
            m_SystemDevice.ChangedConfiguration = newConfiguration;

            m_IcfControl.UpdateConfiguration(newConfiguration);
            ((IICSoftConfigHandling)m_IcfMethod).UpdateConfiguration(newConfiguration);
            ((IICSoftConfigHandling)m_IcfPretreatment).UpdateConfiguration(newConfiguration);
            m_IcfConfiguration = newConfiguration;
        }

        private void OnReadyState(object sender, ReadyStateEventArgs eventArgs)
        {
            m_SystemDevice.OnReadyState(eventArgs.State);
        }

        private void OnRunState(object sender, RunStateEventArgs eventArgs)
        {
            m_SystemDevice.OnRunState(eventArgs.State);
            // At run end, each injector is told to deliver its inject response.
            if (eventArgs.State == RunStates.End)
            {
                foreach (ICFInjectorDevice injectorDev in m_MyInjectorDevices)
                {
                    if (injectorDev != null)
                    {
                        injectorDev.NotifyInjectResponse();
                    }
                }
            }
        }

        private void OnControlAbort(object sender, ControlAbortEventArgs eventArgs)
        {
            m_SystemDevice.OnControlAbort(eventArgs.RunID);
        }

        private void OnAdHocRunStart(object sender, AdHocRunStartEventArgs eventArgs)
        {
            m_SystemDevice.OnAdHocRunStart(eventArgs.RunID);
        }

        #endregion

        internal int[] MakeEquidistantInt32s(IICSingleScanData scan, double yAxisScaleFactor, double userFactor, double signalFactor)
        {
            // Converts one scan to raw integers. Each point is multiplied by the Y axis scale and
            // the user factor, divided by the signal factor, and truncated toward zero; value 0.5,
            // scale 2, user factor 1 and signal factor 1e-6 give 1000000.
            int iLength = scan.Data.Length;
            int[] signalData = new int[iLength];
            double wlSample = scan.WavelengthStart;
            for (int i = 0; i < scan.Data.Length; ++i)
            {
                double scanScaled = scan.Data[i] * yAxisScaleFactor * userFactor;
                double dataValue = scanScaled / signalFactor;
                signalData[i] = (int)dataValue;
                wlSample += scan.WavelengthStep;
            }
            return signalData;
        }

        internal void NoMoreData()
        {
            // Ends data on every created 2D channel and DAD channel. Scan writers are not
            // included.
            foreach (ICFChromSignalDevice device in m_MyChromSignalDevices)
            {
                if (device != null && device.AsIChannel() != null)
                {
                    device.AsIChannel().NoMoreData();   // in FDD timed data mode or raster data mode
                }
            }
            foreach (ICFSpectrumSignalForDADDevice device in m_MySpectrumSignalDevices)
            {
                if (device != null)
                {
                    device.NoMoreData();    // in SignalDevice mode which is now the only mode
                }
            }
        }

        private void StatusPollThreadBody()
        {
            // Runs until its flag is cleared. Any exception ends the loop, is audited, and
            // triggers ErrorDisconnect from this thread.
            try
            {
                while (m_keepgoingStatusPollThread)
                {
                    lock (this.Control)
                    {
                        // Polls while the connection is OK, plus once more after it goes bad. The
                        // previous flag takes the current state, so the first failed check still
                        // polls and the next one finds both false and skips.
                        if (m_SystemDevice.ConnectionStateOK == true ||
                            m_previousConnectionStateOK == true)
                        {
                            m_previousConnectionStateOK = m_SystemDevice.ConnectionStateOK;
                            string status = Control.UploadStatus();
                            // Status is pushed to the system device, method, pretreatment,
                            // injectors and fraction collectors only when its text changed since
                            // the last poll.
                            if (status != m_previousStatus)
                            {
                                m_previousStatus = status;
                                m_SystemDevice.Status = status;
                                m_IcfMethod.Status = status;
                                m_IcfPretreatment.Status = status;
                                foreach (ICFInjectorDevice injectorDev in m_MyInjectorDevices)
                                {
                                    if (injectorDev != null)
                                    {
                                        injectorDev.OnStatusChanged(m_IcfMethod);
                                    }
                                }
                                foreach (ICFFractionCollectorDevice fractionCollectorDev in m_MyFractionCollectorDevices)
                                {
                                    if (fractionCollectorDev != null)
                                    {
                                        fractionCollectorDev.OnStatusChanged(m_IcfMethod);
                                    }
                                }
                            }
                        }
                    }
                    // Sleeps outside the lock, so other users of the control can get in between
                    // polls.
                    Thread.Sleep(TimeThreadSleepMsec);
                }
            }
            catch (Exception ex)
            {   // audit error message, disconnect (do not throw exception here)
                String strErr = String.Format(Agilent.ICF.Driver.Properties.Resources.ERR_StatusPollThread, ex.Message);
                m_DDK.AuditMessage(AuditLevel.Error, strErr);
                m_DDK.AuditMessage(AuditLevel.Event, ex.StackTrace);

                ErrorDisconnect();
            }
        }

        private void ManualAcquisitionThreadBody()
        {
            try
            {
                while (m_keepgoingManualAcquisitionThread)
                {
                    lock (this.Control)
                    {
                        // Fetches all pending monitor samples while holding the control lock and
                        // hands each to the 2D channel with the matching monitor ID. Samples with
                        // no channel are dropped.
                        IICMonitorSignalData[] signals = Control.GetMonitorSignalData();
                        foreach (IICMonitorSignalData signal in signals)
                        {
                            ICFChromSignalDevice device = FindChannel2DMon(signal.SignalID);
                            if (device != null)
                            {
                                device.PushMonitorSignalData(signal);
                            }
                        }
                    }
                    Thread.Sleep(TimeThreadSleepMsec);
                }
            }
            catch (Exception ex)
            {   // audit error message, disconnect (do not throw exception here)
                String strErr = String.Format(Agilent.ICF.Driver.Properties.Resources.ERR_ManualAcquisitionThread, ex.Message);
                m_DDK.AuditMessage(AuditLevel.Error, strErr);
                m_DDK.AuditMessage(AuditLevel.Event, ex.StackTrace);

                ErrorDisconnect();
            }
        }

        public void OnGenericXmlRequest(IDDK cmDDK, string inputString, out string outputString)
        {
            // Parse input string as xml to get the CustomXML
            XmlDocument xRdr = new XmlDocument();
            // Turns off external resolution, so loading the request does not fetch DTDs or
            // external entities.
            xRdr.XmlResolver = null;
            // Malformed input throws out of this method, since there is no catch here.
            xRdr.LoadXml(inputString);
            // Uses the first CustomXML element anywhere in the request. Its text selects one of
            // the actions below, tested in order.
            XmlNode aNode = xRdr.SelectSingleNode("//CustomXML");
            // custom XML node not existing is not expected in Chromeleon
            if (aNode == null)
            {
                outputString = "<Reply><Error>Unknown custom XML</Error></Reply>";
                return;
            }

            // The text '...' echoes the whole request back inside Success.
            if (aNode.InnerText == "...")
            {
                outputString = "<Reply><Success>" + inputString + "</Success></Reply>";
                return;
            }

            if (aNode.InnerText == StrPollingUpdateStatus)
            {
                XmlDocument replyDoc = new XmlDocument();
                replyDoc.PreserveWhitespace = true;
                XmlNode replyNode = replyDoc.CreateNode(XmlNodeType.Element, "Reply", "");
                replyDoc.AppendChild(replyNode);

                XmlNode successNode = replyDoc.CreateNode(XmlNodeType.Element, "Success", "");
                // The polling replies put the current value in the Success text. Setting InnerText
                // escapes markup, so configuration XML comes back as text, not as child elements.
                successNode.InnerText = m_SystemDevice.Status;
                replyNode.AppendChild(successNode);

                outputString = replyDoc.OuterXml;
                return;
            }

            if (aNode.InnerText == StrPollingForConfiguration)
            {
                XmlDocument replyDoc = new XmlDocument();
                replyDoc.PreserveWhitespace = true;
                XmlNode replyNode = replyDoc.CreateNode(XmlNodeType.Element, "Reply", "");
                replyDoc.AppendChild(replyNode);

                XmlNode successNode = replyDoc.CreateNode(XmlNodeType.Element, "Success", "");
                successNode.InnerText = m_IcfConfiguration;
                replyNode.AppendChild(successNode);

                outputString = replyDoc.OuterXml;
                return;
            }

            if (aNode.InnerText.StartsWith(StrSendingNewConfiguration))
            {
                // Everything after the prefix is taken as the new configuration and forwarded
                // before an empty Success is returned.
                String strNewConfiguration = aNode.InnerText.Substring(StrSendingNewConfiguration.Length);
                ForwardConfigurationChange(strNewConfiguration);

                XmlDocument replyDoc = new XmlDocument();
                replyDoc.PreserveWhitespace = true;
                XmlNode replyNode = replyDoc.CreateNode(XmlNodeType.Element, "Reply", "");
                replyDoc.AppendChild(replyNode);

                XmlNode successNode = replyDoc.CreateNode(XmlNodeType.Element, "Success", "");
                replyNode.AppendChild(successNode);

                outputString = replyDoc.OuterXml;
                return;
            }

            if (aNode.InnerText == StrPollingForChangedConfiguration)
            {
                XmlDocument replyDoc = new XmlDocument();
                replyDoc.PreserveWhitespace = true;
                XmlNode replyNode = replyDoc.CreateNode(XmlNodeType.Element, "Reply", "");
                replyDoc.AppendChild(replyNode);

                XmlNode successNode = replyDoc.CreateNode(XmlNodeType.Element, "Success", "");
                successNode.InnerText = m_SystemDevice.ChangedConfiguration;
                replyNode.AppendChild(successNode);

                outputString = replyDoc.OuterXml;
                return;
            }

            if (aNode.InnerText == StrGetOfflineStatus)
            {
                XmlDocument replyDoc = new XmlDocument();
                replyDoc.PreserveWhitespace = true;
                XmlNode replyNode = replyDoc.CreateNode(XmlNodeType.Element, "Reply", "");
                replyDoc.AppendChild(replyNode);

                XmlNode successNode = replyDoc.CreateNode(XmlNodeType.Element, "Success", "");
                successNode.InnerText = m_SystemDevice.OfflineStatus;
                replyNode.AppendChild(successNode);

                outputString = replyDoc.OuterXml;
                return;
            }

            // StartsWith also matches 'SetDataDictionaryDone' and every 'SetDataDictionary#...'
            // chunk. OnSendReceive then picks the exact command from the text before '#'.
            if (aNode.InnerText == StrGetDataDictionaryInit || aNode.InnerText == StrGetDataDictionary
                || aNode.InnerText.StartsWith(StrSetDataDictionary) || aNode.InnerText == StrSetDataDictionaryDone)
            {
                string strReply;
                this.OnSendReceive(m_DDK, aNode.InnerText, out strReply);
                XmlDocument replyDoc = new XmlDocument();
                replyDoc.PreserveWhitespace = true;
                XmlNode replyNode = replyDoc.CreateNode(XmlNodeType.Element, "Reply", "");
                replyDoc.AppendChild(replyNode);

                XmlNode successNode = replyDoc.CreateNode(XmlNodeType.Element, "Success", "");
                // xml:space set to preserve on Success marks the chunk's leading and trailing
                // whitespace as significant for whoever reads the reply.
                XmlAttribute bla = replyDoc.CreateAttribute("xml:space");
                bla.Value = "preserve";
                successNode.Attributes.Append(bla);
                successNode.InnerText = strReply;
                replyNode.AppendChild(successNode);

                outputString = replyDoc.OuterXml;
                return;
            }

            string outputReply;
            // Any other text goes to the system device as a direct control command, and its reply
            // is returned inside Success.
            m_SystemDevice.DoDirectControl(aNode.InnerText, out outputReply);
            XmlDocument replyDoc2 = new XmlDocument();
            replyDoc2.PreserveWhitespace = true;
            XmlNode replyNode2 = replyDoc2.CreateNode(XmlNodeType.Element, "Reply", "");
            replyDoc2.AppendChild(replyNode2);
            XmlNode successNode3 = replyDoc2.CreateNode(XmlNodeType.Element, "Success", "");
            successNode3.InnerText = outputReply;
            replyNode2.AppendChild(successNode3);
            outputString = replyDoc2.OuterXml;
        }

        #region IDeviceFinder
        IAuditTrailProcessor IDeviceFinder.FindDevice(String deviceID)
        {
            // Explicit interface member that delegates to the internal lookup with the same name.
            return FindDevice(deviceID);
        }
        IAuditTrailProcessor IDeviceFinder.FindChannel2DChm(String signalID, int indexWithinDevice)
        {
            // The string is matched against the device ID of each channel's chromatogram signal
            // source, not against a signal ID.
            return FindChannel2DChm(signalID, indexWithinDevice);
        }
        #endregion
    }
    #endregion
}
