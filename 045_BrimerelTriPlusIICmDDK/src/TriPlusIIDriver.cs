/*
 * Runs the TriPlus100 LS autosampler as a driver inside the DDK host. The constructor builds a
 * default configuration string from an embedded XML resource and adds serialized instrument
 * options and settings to it, including a random instance id. The host may later replace that
 * string through Configuration, which parses it back into the same three value objects. Init uses
 * a named mutex to block a second instance on the same timebase, starts local TCP services and the
 * virtual instrument through InitServices, and creates the TriPlusIIDevice around the shared
 * objects. OnSendReceive answers configuration commands, some of which arrive when no device
 * exists, and OnGenericXmlRequest writes audit lines through the device.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using Brimerel.GCMS.Services;

using Brimerel.TriPlusII.CmDDK.Properties;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Managers;
using Brimerel.TriPlusII.ServiceServer;
using Brimerel.TriPlusII.Services;
using Brimerel.TriPlusII.Utilities;

using TriPlusII.CmDDK.Common;

namespace Brimerel.TriPlusII.CmDDK
{
    /// <summary>
    /// Implementation of the Driver for Brimerel TriPlus100 LS, using the DDK object model.
    /// </summary>
    [DriverIDAttribute("Brimerel.TriPlus100LS")]
    public class TriPlusIIDriver : IDriver, IDriverSendReceive, IDriverGenericXmlRequest
    {
        /// <summary>
        /// Serialized form of the whole configuration. The getter returns it exactly as stored, and
        /// the setter stores the incoming string even when it is empty.
        /// </summary>
        private string m_Configuration;
        /// <summary>
        /// Parsed configuration. Init reads the "Device Name" parameter of the device
        /// "TriPlus100LS_Autosampler" from it, so any configuration the host sets must contain that
        /// device.
        /// </summary>
        private ConfigurationValue m_ConfigurationValue = new ConfigurationValue();
        /// <summary>
        /// The device gets this exact object in Init, and GetInstrumentSettings fills its vial
        /// range. The Configuration setter replaces the reference, so a device created before that
        /// keeps the earlier object.
        /// </summary>
        private ConfigurationSettingsValue m_ConfigurationSettingsValue = new ConfigurationSettingsValue();

        /// <summary>
        /// The object created in the constructor is handed to the service host manager, the virtual
        /// instrument manager and the device. A later InstID change through Configuration is
        /// therefore seen by all of them.
        /// </summary>
        private AppEnvironment m_AppEnvironment = new AppEnvironment();
        /// <summary>
        /// Null means the services are not running, which is the test InitServices uses. Exit and
        /// the Shutdown command set it back to null.
        /// </summary>
        private ServiceHostManager m_ServiceHostManager;
        private VirtualInstrumentManager m_VirtualInstrumentManager;
        /// <summary>
        /// Proxy to the virtual instrument taken from the service host. It stays null until
        /// InitServices has run.
        /// </summary>
        private ITriPlusIIVirtualInstrument m_VirInst;
        private TriPlusIIConfigurationData m_TriPlusIIConfigurationData = new TriPlusIIConfigurationData();
        private TriPlusIIDevice m_Device;
        private Mutex m_Mutex;
        private IDDK m_DDK;

        /// <summary>
        /// Constructor for TriPlusIIDriver
        /// </summary>
        public TriPlusIIDriver()
        {
            // read the default XML configuration
            LogUtility.LogMessage(String.Concat("InstID:", m_AppEnvironment.InstID, " TriPlusIIDriver::TriPlusIIDriver"));
            Stream s = null;
            try
            {
                // The name must match the embedded resource's full name. If the resource is
                // missing, GetManifestResourceStream returns null, StreamReader throws
                // ArgumentNullException, and the catch logs the error and rethrows.
                s = GetType().Assembly.GetManifestResourceStream("Brimerel.TriPlusII.CmDDK.DefaultConfig.xml");
                using (StreamReader sr = new StreamReader(s))
                {
                    m_Configuration = sr.ReadToEnd();
                }

                // An empty resource leaves the default-constructed ConfigurationValue in place.
                if (!String.IsNullOrEmpty(m_Configuration))
                {
                    m_ConfigurationValue = (ConfigurationValue)ValueObjectBase.Deserialize(typeof(ConfigurationValue),
                      m_Configuration);
                }

                // These defaults go into the "DataInfo" parameter, which the Configuration setter
                // later deserializes under the same name.
                m_TriPlusIIConfigurationData.IsDisableHandheldControl = false;
                m_TriPlusIIConfigurationData.IsReadBarcode = true;
                m_TriPlusIIConfigurationData.IsExtractInjectionVolumeFromMethod = true;
                m_TriPlusIIConfigurationData.TriPlusType = (eTriPlusType)1;

                if (m_ConfigurationValue != null)
                {
                    // Devices[0] is the device that both this constructor and the Configuration
                    // setter use for the DataInfo and ConfigurationSettings parameters.
                    m_ConfigurationValue.Driver.Devices[0].Parameters.Add(
                        DeviceParameterValue.New("DataInfo", m_TriPlusIIConfigurationData.ToString()));
                }

                m_AppEnvironment = new AppEnvironment();
                // The clock ticks are truncated to int to seed the generator. Next(0, 500) gives
                // an id from 0 to 499. The id tags log lines and is saved in
                // ConfigurationSettings, so it survives a round trip through Configuration.
                Random r = new Random((int)DateTime.Now.Ticks);
                m_AppEnvironment.InstID = r.Next(0, 500);
                m_ConfigurationSettingsValue.InstID = m_AppEnvironment.InstID;
                if (m_ConfigurationValue != null)
                {
                    m_ConfigurationValue.Driver.Devices[0].Parameters.Add(DeviceParameterValue.New(
                      "ConfigurationSettings", m_ConfigurationSettingsValue.ToString()));
                }

                // Serialize the configuration to the string
                m_Configuration = m_ConfigurationValue.ToString();
            }
            catch (Exception exc)
            {
                LogUtility.LogError(exc);
                Trace.WriteLine(exc.Message);
                // A failed construction reaches the host, and the finally block still runs first.
                throw exc;
            }
            finally
            {
                // The using block has already disposed the stream through its reader. This close
                // only matters if an exception occurs before the reader takes the stream.
                if (s != null)
                {
                    s.Close();
                }
            }
        }

        /// <summary>
        /// Initializes the driver.
        /// </summary>
        /// <param name="cmDDK">The chromeleon DDK objects.</param>
        public void Init(IDDK cmDDK)
        {
            LogUtility.LogMessage(String.Concat("InstID:", m_AppEnvironment.InstID, " TriPlusIIDriver::Init"));
            // Must be stored before GetTimebaseName runs, because that method returns an empty
            // name when m_DDK is null.
            m_DDK = cmDDK;

            var formatProvider = System.Globalization.CultureInfo.InvariantCulture;

            // Invariant culture keeps the name identical on every locale. When no timebase name is
            // found, the suffix is empty and all such instances share one name.
            string mutexName = string.Format(formatProvider, "Brimerel.TriPlus100LS.Driver - {0}", GetTimebaseName());
            LogUtility.LogMessage(
                string.Format("Init of driver: checking for mutex with name: {0}", mutexName));
            try
            {
                // OpenExisting succeeds only when another holder already has this name. The
                // Exception thrown next is not a WaitHandleCannotBeOpenedException, so it leaves
                // Init and stops initialization before any services start.
                Mutex.OpenExisting(mutexName, System.Security.AccessControl.MutexRights.ReadPermissions);
                // no exception on opening mutex => throw exception.  
                throw new Exception(Resources.ERR_OnlyOneInstance);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // Keeping the mutex in a field holds the name until Exit closes it. That is what
                // blocks later instances; it is not owned, so closing it frees the name.
                m_Mutex = new Mutex(false, mutexName);
                LogUtility.LogMessage(
                    string.Format("Init of driver: creating mutex with name: {0}", mutexName));
            }

            // Does nothing if configuration commands have already started the services. Either way
            // m_VirtualInstrumentManager is set before the device receives it.
            InitServices();

            m_Device = new TriPlusIIDevice();
            // The device shares these objects with the driver instead of holding copies of its
            // own.
            m_Device.TriPlusIIConfigurationData = m_TriPlusIIConfigurationData;
            m_Device.ConfigurationSettingsValue = m_ConfigurationSettingsValue;
            m_Device.AppEnvironment = m_AppEnvironment;
            m_Device.VirtualInstrumentManager = m_VirtualInstrumentManager;

            // Create receives the device name from the parsed configuration, and Initialize is
            // called only after Create.
            m_Device.Create(cmDDK, m_ConfigurationValue.Driver.GetDevice("TriPlus100LS_Autosampler").GetParValue("Device Name"));
            m_Device.Initialize();
        }   

        /// <summary>
        /// Terminate driver connection.
        /// </summary>
        public void Exit()
        {
            LogUtility.LogMessage(String.Concat("InstID:", m_AppEnvironment.InstID, " TriPlusIIDriver::Exit"));
            // Teardown order is the device first, then the services it uses, then the mutex, so a
            // new instance can claim the name only after this one has stopped. Each step sets its
            // field to null, so a repeated Exit skips finished steps.
            if (m_Device != null)
            {
                m_Device.Shutdown();
                m_Device = null;
            }

            if (m_ServiceHostManager != null)
            {
                m_ServiceHostManager.StopServices();
                m_ServiceHostManager = null;
            }

            if (m_Mutex != null)
            {
                m_Mutex.Close();
                m_Mutex = null;
            }
        }
        
        /// <summary>
        /// Connect driver to Autosampler
        /// </summary>
        public void Connect()
        {
            LogUtility.LogMessage(String.Concat("InstID:", m_AppEnvironment.InstID, " TriPlusIIDriver::Connect"));
            // Expects Init to have created m_Device; without it this throws
            // NullReferenceException.
            m_Device.OnConnect();
        }

        /// <summary>
        /// Disconnect driver from Autosampler
        /// </summary>
        public void Disconnect()
        {
            LogUtility.LogMessage(String.Concat("InstID:", m_AppEnvironment.InstID, " TriPlusIIDriver::Disconnect"));
            m_Device.OnDisconnect();
        }

        /// <summary>
        /// Sets the configuration.
        /// </summary>
        /// <value>The configuration.</value>
        public string Configuration
        {
            get
            {
                return m_Configuration;
            }
            set
            {
                try
                {
                    // get all the configuration data
                    if (!String.IsNullOrEmpty(value))
                    {
                        m_ConfigurationValue = (ConfigurationValue)ValueObjectBase.Deserialize(typeof(ConfigurationValue),
                          value);
                        // Expects the DataInfo and ConfigurationSettings parameters in Devices[0],
                        // where the constructor writes them.
                        m_TriPlusIIConfigurationData = (TriPlusIIConfigurationData)ValueObjectBase.Deserialize(typeof(TriPlusIIConfigurationData),
                          m_ConfigurationValue.Driver.Devices[0].GetParValue("DataInfo"));
                        m_ConfigurationSettingsValue = (ConfigurationSettingsValue)ValueObjectBase.Deserialize(typeof(ConfigurationSettingsValue),
                          m_ConfigurationValue.Driver.Devices[0].GetParValue("ConfigurationSettings"));
                        // Brings back the id saved in the configuration. Because the
                        // AppEnvironment object is shared, every holder sees the restored id.
                        m_AppEnvironment.InstID = m_ConfigurationSettingsValue.InstID;
                    }
                    // Reached only when parsing succeeds, so a value that fails to parse leaves
                    // the old string in place.
                    m_Configuration = value;
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                    Trace.WriteLine(ex.Message);
                    throw ex;
                }
            }
        } //Configuration

        /// <summary>
        /// Called when sending a command to the driver.
        /// </summary>
        /// <param name="cmDDK">The chromeleon DDK objects.</param>
        /// <param name="inputString">The command string.</param>
        /// <param name="outputString">The result from processing the command.</param>
        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            // Every exception below is logged and swallowed, so the caller receives whatever
            // output was set before the failure, for example "" or "false".
            outputString = "";
            try
            {
                SendReceiveCmdValue cmd = new SendReceiveCmdValue();
                cmd = (SendReceiveCmdValue)ValueObjectBase.Deserialize(typeof(SendReceiveCmdValue), inputString);
                LogUtility.LogMessage(String.Concat("InstID:", m_AppEnvironment.InstID, " TriPlusIIDriver::OnSendReceive - Cmd_Type = " + cmd.Type));
                switch (cmd.Type)
                {
                    case (int)Cmd_Type.CheckAvailability:
                        {
                            // Set before deserializing, so a failure in Deserialize leaves "true"
                            // as the answer. CheckAvailability catches its own errors and returns
                            // false.
                            outputString = "true";
                            TriPlusIIConfigurationData dataInfo = (TriPlusIIConfigurationData)ValueObjectBase.Deserialize(typeof(TriPlusIIConfigurationData), cmd.Data);
                            bool isAvailable = CheckAvailability(dataInfo);
                            outputString = isAvailable ? "true" : "false";
                        }
                        break;

                    case (int)Cmd_Type.GetInstrumentSettings:
                        {
                            TriPlusIIConfigurationData dataInfo = (TriPlusIIConfigurationData)ValueObjectBase.Deserialize(typeof(TriPlusIIConfigurationData), cmd.Data);
                            // GetInstrumentSettings
                            GetInstrumentSettings(dataInfo, ref m_ConfigurationSettingsValue);
                            // The driver's own settings object is filled in place and returned
                            // serialized: min and max vial when the instrument connects, reset
                            // values when it does not.
                            outputString = m_ConfigurationSettingsValue.ToString();
                        }
                        break;

                    case (int)Cmd_Type.Connect:
                        {
                            outputString = "false";
                            TriPlusIIConfigurationData dataInfo = (TriPlusIIConfigurationData)ValueObjectBase.Deserialize(typeof(TriPlusIIConfigurationData), cmd.Data);
                            // Services are started first because ConnectToInstrument uses
                            // m_VirInst, which only InitServices sets.
                            InitServices();
                            if (ConnectToInstrument(dataInfo))
                                outputString = "true";
                            else
                                outputString = "false";
                        }
                        break;

                    case (int)Cmd_Type.Shutdown:
                        // Cleans up only when no device exists, that is before Init or after Exit,
                        // and configuration commands have started services. When a device exists,
                        // Exit does the teardown instead.
                        if (m_Device == null && m_ServiceHostManager != null)
                        {
                            LogUtility.LogMessage(String.Concat("InstID:", m_AppEnvironment.InstID, " TriPlusIIDriver::OnSendReceive() - Cleanup"));
                            m_VirInst.Disconnect();
                            m_VirInst = null;
                            m_ServiceHostManager.StopServices();
                            m_ServiceHostManager = null;
                        }
                        break;

                    case (int)Cmd_Type.GetModuleConfiguration:
                        // Needs m_VirInst. Before any service start, the NullReferenceException is
                        // caught and logged and the output stays "".
                        outputString = m_VirInst.GetModuleConfiguration2();
                        break;

                    case (int)Cmd_Type.SetModuleConfiguration:
                        m_VirInst.SetModuleConfiguration2(cmd.Data);
                        break;

                    case (int)Cmd_Type.ServerName:
                        // Same value that InitServices gives the virtual instrument manager as
                        // ServerName.
                        outputString = System.Environment.MachineName;
                        break;

                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                LogUtility.LogError(exc);
            }           
        } //OnSendReceive               
              
        /// <summary>
        /// Called when a Xml request has been sent to the driver.
        /// </summary>
        /// <param name="cmDDK">The cm DDK.</param>
        /// <param name="inputString">The input string.</param>
        /// <param name="outputString">The output string.</param>
        public void OnGenericXmlRequest(IDDK cmDDK, string inputString, out string outputString)
        {
            outputString = "";
            try
            {
                LogUtility.LogMessage(String.Concat("InstID:", m_AppEnvironment.InstID, " TriPlusIIDriver::OnGenericXmlRequest"));
                SendReceiveCmdValue cmd = new SendReceiveCmdValue();                
                cmd = (SendReceiveCmdValue)ValueObjectBase.Deserialize(typeof(SendReceiveCmdValue), inputString);
                // Only LogCommand is handled; any other type leaves the output empty.
                switch (cmd.Type)
                {
                    case (int)Cmd_Type.LogCommand:
                        if (!string.IsNullOrEmpty(cmd.Command))
                        {
                            // Writes Command, then Data, then each parameter object's name
                            // followed by tab-indented "name = value" lines, all at Normal level.
                            // Needs m_Device, which Init creates.
                            m_Device.Device.AuditMessage(AuditLevel.Normal, cmd.Command);
                            if (!string.IsNullOrEmpty(cmd.Data))
                            {
                                m_Device.Device.AuditMessage(AuditLevel.Normal, cmd.Data);
                            }
                            if (cmd.DataByte != null)
                            {
                                // The byte payload is deserialized into CommandParameters, whose
                                // audit infos are converted into objects with display names and
                                // properties.
                                CommandParameters parameters = MethodUtility.Deserialize<CommandParameters>(cmd.DataByte);
                                CmFormattedDataValue formattedData = Common.CmDDKUtilities.ConvertToCmFormattedDataValue(parameters.GetAuditDataInfos());
                                foreach (ObjectValue objValue in formattedData.ObjectList)
                                {
                                    m_Device.Device.AuditMessage(AuditLevel.Normal, objValue.DisplayName.Value);
                                    foreach (PropertyValue propertyValue in objValue.PropertyList)
                                    {
                                        m_Device.Device.AuditMessage(AuditLevel.Normal, "\t" + propertyValue.DisplayName.Value + " = " + propertyValue.Value.Value);
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                LogUtility.LogError(exc);
            }
        } //OnGenericXmlRequest
        #region Private members

        /// <summary>
        /// Inits the services.
        /// </summary>
        private void InitServices()
        {
            // The null guard starts the services at most once, until Exit or the Shutdown command
            // sets the field back to null.
            if (m_ServiceHostManager == null)
            {
                m_ServiceHostManager = new ServiceHostManager();                
                m_ServiceHostManager.SetAppEnvironment(m_AppEnvironment);
                m_ServiceHostManager.SetIsUseNetService(false);
                m_ServiceHostManager.SetIsUseTcpService(true);
                m_ServiceHostManager.SetStatusTimerInterval(1000);
                m_ServiceHostManager.StartServices();
                

                // Fetched only after StartServices, so the host has created the instrument by
                // then.
                m_VirInst = m_ServiceHostManager.GetTriPlusIIVirtualInstrument();

                m_VirtualInstrumentManager = new VirtualInstrumentManager();
                m_VirtualInstrumentManager.AppEnvironment = m_AppEnvironment;
                // Points the manager at the in-process virtual instrument on this machine and not
                // at a network service.
                m_VirtualInstrumentManager.IsDirectAccessServer = true;
                m_VirtualInstrumentManager.IsUseNetService = false;
                m_VirtualInstrumentManager.ServerName = Environment.MachineName;

                m_VirtualInstrumentManager.VirInstService = m_VirInst;
                m_VirtualInstrumentManager.Initialize();
            }
        } //InitServices

        /// <summary>
        /// Gets the instrument's functional status.
        /// </summary>
        /// <returns>The instrument's functional status.</returns>
        private bool CheckAvailability(TriPlusIIConfigurationData dataInfo)
        {
            // Any exception, including a failed service start, makes the result false.
            try
            {
                LogUtility.LogMessage(String.Concat("InstID:", m_AppEnvironment.InstID, " TriPlusIIDriver::CheckAvailability"));
                InitServices();
                return UIUtility.CheckAvailability(m_AppEnvironment, dataInfo, m_VirtualInstrumentManager);
            }
            catch (Exception exc)
            {
                LogUtility.LogError(exc);
                Trace.WriteLine(exc.Message);
            }

            return false;
        }

        private void GetInstrumentSettings(TriPlusIIConfigurationData configData, ref ConfigurationSettingsValue configurationSettings)
        {
            try
            {
                // Get instrument configuration setting from the connected instrument.
                LogUtility.LogMessage(String.Concat("InstID:", m_AppEnvironment.InstID, " TriPlusIIDriver:GetInstrumentSettings"));
                InitServices();

                if (ConnectToInstrument(configData))
                {
                    // Writes straight into the MinVial and MaxVial fields of the object passed by
                    // reference.
                    m_VirInst.GetMinMaxVial(ref configurationSettings.MinVial, ref configurationSettings.MaxVial);
                }
                else
                {
                    // If the instrument cannot be reached, the settings are cleared and stale vial
                    // limits are not returned.
                    configurationSettings.Reset();
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the settings keep whatever state they reached before
                // the failure.
                LogUtility.LogMessage(String.Concat("InstID:", m_AppEnvironment.InstID, " TriPlusIIDriver:GetInstrumentSettings - ", ex.Message));
            }
        } //GetInstrumentSettings

        private bool ConnectToInstrument(TriPlusIIConfigurationData configData)
        {
            string instrumentModel = "";
            // Any mode other than Main is treated as "GC2".
            if (configData.InstrumentMode == eInstrumentMode.Main)
            {
                // Any mode other than Main falls to the else branch and gives "GC2".
                instrumentModel = "GC1";
            }
            else
            {
                instrumentModel = "GC2";
            }

            // Reconnects only when the current connection differs in address, port or model, so a
            // matching connection is kept as it is.
            if (!m_VirInst.IsSameModelConnected(configData.IPAddress.ToString(), configData.TCPPort, instrumentModel))
            {
                m_VirInst.Disconnect();
                // Auto-connect is turned off before the new configuration is applied and
                // Initialize runs.
                m_VirInst.SetIsAutoConnect(false);

                m_VirInst.SetConfiguration(configData);
                m_VirInst.Initialize();
            }

            // Reports the connection state after any reconnect attempt.
            return m_VirInst.IsConnected();
        } //ConnectToInstrument

        /// <summary>
        /// Returns the name of the timebase the host assigned, or empty when there is no DDK, no
        /// map, or no set bit in the low 16 bits.
        /// </summary>
        private string GetTimebaseName()
        {
            if (m_DDK == null)
            {
                return string.Empty;
            }
            long? timebaseMap = m_DDK.InstrumentMap;

            if (!timebaseMap.HasValue)
            {
                return string.Empty;
            }

            // Note: The following code actually determines the *last* bit in the timebase map value.
            // This approach is guaranteed to work, since only a single bit will ever be set in the
            // timebaseMap value.
            InstrumentID? timebaseID = null;
            // Example: a map of 4 (binary 100) matches only at bit 2, so timebaseID becomes
            // (InstrumentID)4. If several bits are set, the highest one below 16 wins, and bits 16
            // and up are never checked.
            for (int bit = 0; bit < 16; bit++)
            {
                long mask = 1L << bit;
                if ((timebaseMap.Value & mask) == mask)
                {
                    timebaseID = (InstrumentID)mask;
                }
            }

            if (timebaseID.HasValue)
            {
                return m_DDK.GetInstrumentName(timebaseID.Value);
            }

            return string.Empty;
        } //GetTimebaseName
        #endregion
    } //TriPlusIIDriver
}
