/*
 * Hosts the GC driver in Chromeleon: it stores and versions the driver configuration, builds
 * devices from it and runs the connect and disconnect handshakes with the GC. Init, Connect,
 * Disconnect and Exit all check the configuration version state first; on a mismatch, Init creates
 * only a placeholder device, and Connect audits and throws. Connect runs a fixed series of
 * transactions and throws on the first one that fails. OnSendReceive answers '#'-separated text
 * commands that configuration and diagnostic tools can send.
 */
using System;
using System.Xml;
using System.Diagnostics;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using GC7890ConfigHelper;
using GC7890Communication;
using Agilent.Analytical.WS7890.Client;
using System.Xml.Serialization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GC7890Helper;

namespace GC7890Driver
{
  [DriverIDAttribute("Mivotor.Agilent.GC7890")]

  public class Driver : IDriver, IDriverSendReceive, IPortProvidingDriver
  {
    private ConfigManager m_ConfigManager;

    private DeviceManager m_DeviceManager;

    private IDDK m_DDK;

    /// <summary>
    /// Created only when the configuration version does not match, and used by Connect to log the
    /// mismatch.
    /// </summary>
    private IDevice m_DummyDevice;

    private IInputPort_Provider m_InjectPort1;
    private IInputPort_Provider m_InjectPort2;

    public Driver()
		: base()
    {
      m_ConfigManager = new ConfigManager();
    }

    #region [IDriver]
    string IDriver.Configuration
    {
      get
      {
        // The configuration is encoded on the way out and decoded in the setter, so the stored XML
        // is always the decoded form.
        string Config = m_ConfigManager.GetXmlDriverConfig();        
        XmlDocument configXml = new XmlDocument();
        configXml.LoadXml(Config);
        ConfigManager.EncodeDriverConfig(ref configXml);
        return configXml.InnerXml;
      }
      set
      {
        XmlDocument configXml = new XmlDocument();
        configXml.LoadXml(value);
        ConfigManager.DecodeDriverConfig(ref configXml);
        m_ConfigManager.SetXmlDriverConfig(configXml.InnerXml);

        // SetXmlDriverConfig sets ConfigVersionState, which decides whether an update is needed.
        if (m_ConfigManager.ConfigVersionState == ConfigManager.ConfigurationVersionState.Equal)
        {

          // Configuration is up to date
          return;
        }


        // Update configuration
        ConfigUpdater updater = new ConfigUpdater(configXml.InnerXml);
        string newConfigXml;

        bool templateNeeded = updater.Update(out newConfigXml, 
                                             ConfigManager.DefaultConfigVersion);
        // When Update returns false, the configuration from the caller stays stored unchanged.
        if (templateNeeded)
        {
          // Set the updated configuration
          m_ConfigManager.SetXmlDriverConfig(newConfigXml);          
        }
        
      }
    }

    /// <summary>
    /// Builds the devices from the configuration on a link to the configured GC; a configuration of
    /// another version gets only a placeholder device, and Connect reports the mismatch.
    /// </summary>
    void IDriver.Init(IDDK ddk)
    {
      Trace.WriteLine("IDriver.Init");
      m_DDK = ddk;
      if (m_ConfigManager.ConfigVersionState != ConfigManager.ConfigurationVersionState.Equal)
      {
        m_DummyDevice = ddk.CreateDevice("GC", Properties.Resources.HID_CONFIG_VERSIONS);
        // With no device manager created, every later lifecycle call must avoid it, which is why
        // each one checks the version state again.
        return;
      }
      MainDeviceConfig mainConfig = m_ConfigManager.GetMainDeviceConfig();
      if (mainConfig != null)
        Communication.CreateCommunication(mainConfig.ExtendedConfiguration.CommunicationType, (uint)mainConfig.ExtendedConfiguration.Port);
      m_DeviceManager = new DeviceManager(m_ConfigManager, ddk);
      if (!m_DeviceManager.CreateCmDevicesFromConfig())
        throw new Exception(Properties.Resources.ERR_CONFIG_MISMATCH);
      // Follows device creation only when every configured device was created; otherwise
      // initialization aborts with a mismatch error.
      m_DeviceManager.PostDeviceCreationStep();
      m_DeviceManager.EnableStatusHandler();
    }

    void IDriver.Connect()
    {
      Trace.WriteLine("IDriver.Connect");

      // Verify compatibility
      if (m_ConfigManager.ConfigVersionState != ConfigManager.ConfigurationVersionState.Equal)
      {
        string Message;
        if (m_ConfigManager.ConfigVersionState == ConfigManager.ConfigurationVersionState.DriverOlder)
        {
          Message = Properties.Resources.ERR_CONFIG_TOO_NEW;
        }
        else
        {
          Message = Properties.Resources.ERR_CONFIG_TOO_OLD;
        }
        // The format string takes the actual and the default configuration versions.
        m_DummyDevice.AuditMessage(AuditLevel.Error, String.Format(Properties.Resources.HID_CONFIG_VERSIONS, m_ConfigManager.ActualConfigVersion, ConfigManager.DefaultConfigVersion));
        throw new Exception(Message);
      }

      // A lost link later calls DisconnectHandler, which asks Chromeleon to disconnect.
      Communication.GetCommunication().SetDisconnectHandler(DisconnectHandler);

      Transaction_Connect ConnectTrans = new Transaction_Connect();
      ConnectTrans.SendTransaction();
      if (ConnectTrans.TransactionStatus != TransactionStatus.Completed)
      {
        throw new Exception(Properties.Resources.ERR_CONNECT);
      }

      // Checks the GC against the configuration the devices were built from; a mismatch aborts the
      // connection.
      Transaction_CompareConfiguration CompareTrans = new Transaction_CompareConfiguration(m_DeviceManager);
      CompareTrans.SendTransaction();
      if (CompareTrans.TransactionStatus != TransactionStatus.Completed)
      {
        throw new Exception(Properties.Resources.ERR_CONFIG_MISMATCH);
      }

      // Enable status time steering and get GC_Status
      GC7890Communication.Transaction_HandleGCStatusRequest statusTrans = new Transaction_HandleGCStatusRequest(true);
      statusTrans.SendTransaction();
      if (statusTrans.TransactionStatus != TransactionStatus.Completed)
      {
        throw new Exception(Properties.Resources.ERR_GET_STATUS);
      }

      // Take Control of GC
      GC7890Communication.Transaction_SetPrivilegeLevel ControlTrans = new Transaction_SetPrivilegeLevel(PrivilegeLevel.Control, true);
      ControlTrans.SendTransaction();
      if (ControlTrans.TransactionStatus != TransactionStatus.Completed)
      {
        throw new Exception(Properties.Resources.ERR_SET_CONTROL);
      }

      // Lock Keyboard
      GC7890Communication.Transaction_SetKeyboardLock LockKeyboardTrans = new Transaction_SetKeyboardLock(KeyboardLockModeEnum.Lockit);
      LockKeyboardTrans.SendTransaction();
      if (LockKeyboardTrans.TransactionStatus != TransactionStatus.Completed)
      {
        throw new Exception(Properties.Resources.ERR_LOCK_KEYBOARD);
      }

      // Call connection established
      GC7890Communication.Transaction_ConnectionEstablished ConTrans = new Transaction_ConnectionEstablished(m_DeviceManager);
      // This last step's status is not checked, so Connect completes even if it fails.
      ConTrans.SendTransaction();
    }

    void IDriver.Disconnect()
    {
      Trace.WriteLine("IDriver.Disconnect");

      // Driver will not disconnect when GC is no longer reachable
      if (m_ConfigManager.ConfigVersionState == ConfigManager.ConfigurationVersionState.Equal)
      {
        // Check if GC is still connected
        GC7890Communication.Transaction_IsConnected TestLink = new Transaction_IsConnected();
        TestLink.SendTransaction();
        // The disconnect transaction is sent only when the GC still reports a live link, so an
        // unreachable GC does not stall the disconnect.
        if (TestLink.TransactionStatus == TransactionStatus.Completed && TestLink.IsConnected)
        {

          // Call Disconnect transaction
          GC7890Communication.Transaction_Disconnect DisconTrans = new Transaction_Disconnect();
          DisconTrans.SendTransaction();
        }
      }
    }

    void DisconnectHandler()
    {
      Trace.WriteLine("Driver.DisconnectHandler");

      // Runs on the communication's disconnect callback and passes the lost link on to Chromeleon.
      m_DDK.Disconnect();
    }

    void IDriver.Exit()
    {
      Trace.WriteLine("IDriver.Exit");

      if (m_ConfigManager.ConfigVersionState == ConfigManager.ConfigurationVersionState.Equal)
      {
        // Communication is destroyed before the device manager is disposed.
        Communication.DestroyCommunication();

        m_DeviceManager.Dispose();
        m_DeviceManager = null;

        m_ConfigManager = null;
      }
    }
    #endregion

    #region [IDriverSendReceive]
    public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
    {
      Trace.WriteLine("Driver.OnSendReceive");
      outputString = "";
      // Commands take the form name#arg1#arg2; a missing argument throws an index exception,
      // except in FindServerIP, which catches it.
      string[] inputList = inputString.Split('#');
      string flag = inputList[0];
      switch (flag)
      {
        case "RetrieveConfiguration":
          string communicationType = inputList[1];
          uint port = UInt32.Parse(inputList[2]);
          // A temporary link is opened only for this request and destroyed below, whatever the
          // transaction outcome.
          GC7890Communication.Communication.CreateCommunication(communicationType, port);

          var configTransaction = new GC7890Communication.Transaction_OpenAndGetEffectiveConfiguration(communicationType, port);
          configTransaction.SendTransaction();

          if (configTransaction.TransactionStatus == TransactionStatus.Completed)
          {
            var configXML = new GC7890ConfigHelper.ConfigManager();
            configXML.CreateConfigFromHardware(configTransaction.EffectiveConfiguration);

            string Config = configXML.GetXmlDriverConfig();
            XmlDocument configXml = new XmlDocument();
            configXml.LoadXml(Config);
            ConfigManager.EncodeDriverConfig(ref configXml);
            // Returns the encoded form, matching what the Configuration getter produces; on
            // failure the output stays empty.
            outputString = configXml.InnerXml;
          }

          GC7890Communication.Communication.DestroyCommunication();
          break;

        case "DefaultConfigVersion":
          outputString = ConfigManager.DefaultConfigVersion.ToString();
          break;

        case "PossibleSignalSinkIPs":
          // An empty host name returns the local machine's addresses; only IPv4 ones are kept.
          IPAddress[] AddressList = Dns.GetHostAddresses(string.Empty);
          string strIPS = string.Empty;
          foreach (IPAddress address in AddressList)
          {
            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
              strIPS += address.ToString() + "#";
            }
          }
          if (!string.IsNullOrEmpty(strIPS))
          {
            // Removes the trailing separator, so two addresses A and B give "A#B".
            strIPS = strIPS.TrimEnd('#');
          }
          outputString = strIPS;
          break;

        case "SerializeGCState":
          try
          {
            outputString = string.Empty;
            // The device name prefixes each output file, which is written two directories above
            // the current working directory.
            string deviceName = m_DeviceManager.MainDevice.DdkDevicePointer.Name;

            // GC method
            Agilent.Analytical.WS7890.Client.Method gcMethod = m_DeviceManager.StatusManager.GetGCMethod();
            if (gcMethod == null)
            {
              // A missing part adds an error line but does not stop the later parts from being
              // written.
              outputString = Properties.Resources.ERR_SERIALIZE_METHOD + Environment.NewLine;
            }
            XmlSerializer methodSerializer = new XmlSerializer(typeof(Agilent.Analytical.WS7890.Client.Method));
            FileStream methodStream = new FileStream("..\\..\\" + deviceName + "Method.xml", FileMode.Create);
            methodSerializer.Serialize(methodStream, gcMethod);
            methodStream.Close();

            // GC configuration
            Agilent.Analytical.WS7890.Client.GC_Configuration gcConfig = m_DeviceManager.StatusManager.GetGCConfig();
            if (gcConfig == null)
            {
              outputString += Properties.Resources.ERR_SERIALIZE_CONFIG + Environment.NewLine;
            }
            XmlSerializer configSerializer = new XmlSerializer(typeof(Agilent.Analytical.WS7890.Client.GC_Configuration));
            FileStream configStream = new FileStream("..\\..\\" + deviceName + "Configuration.xml", FileMode.Create);
            configSerializer.Serialize(configStream, gcConfig);
            configStream.Close();

            // GC status
            Agilent.Analytical.WS7890.Client.Status gcStatus = m_DeviceManager.StatusManager.GetGCStatus();
            if (gcStatus == null)
            {
              outputString += Properties.Resources.ERR_SERIALIZE_STATUS + Environment.NewLine;
            }
            XmlSerializer statusSerializer = new XmlSerializer(typeof(Agilent.Analytical.WS7890.Client.Status));
            FileStream statusStream = new FileStream("..\\..\\" + deviceName + "Status.xml", FileMode.Create);
            statusSerializer.Serialize(statusStream, gcStatus);
            statusStream.Close();

            if (string.IsNullOrEmpty(outputString))
            {
              // The success message appears only when no part added an error line.
              outputString = Properties.Resources.MSG_SERIALIZE_SUCCESSFUL;
            }
          }
          catch (Exception ex)
          {
            // Any exception replaces whatever output was collected with the failure message.
            outputString = Properties.Resources.ERR_SERIALIZE_FAILED + Environment.NewLine + ex.Message;
          }
          break;

        case "FindServerIP":
          try
          {
            GC7890Helper.NetworkHelper networkHelper = new GC7890Helper.NetworkHelper();
            // The second token must parse as an IP address; any failure gives an empty answer.
            outputString = networkHelper.GetInterfaceIP(IPAddress.Parse(inputList[1]));
          }
          catch (Exception)
          {
            outputString = string.Empty;
          }
          break;

        default:
          // Unknown commands return an empty string.
          break;
      }
    }

    

    // Initialize input ports
    void IPortProvidingDriver.InitPorts(IDDK ddk)
    {
      // Creates the two external-start input ports, named ExtStart and ExtStart2.
      m_InjectPort1 = ddk.CreateInputPort(this, "ExtStart");
      m_InjectPort2 = ddk.CreateInputPort(this, "ExtStart2");
    }
    #endregion
  }
}
