/*
 * Holds the sampler's driver configuration for the host in three linked forms: value objects
 * (connection data and instrument settings), the parsed ConfigurationValue, and cached XML nodes
 * from the host's configuration string. The Configuration setter must run before the getter,
 * because it parses the XML and caches the parameter nodes that the getter later overwrites from
 * the value objects. ShowConfigurationDialog stores the host's send/receive channel and opens the
 * dialog. The dialog's events (availability check, tray configuration, virtual terminal, help)
 * send commands through that channel. On OK the edited data replaces the stored connection data
 * and a Shutdown command is sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;

using Mivotor.Chromeleon.DDK;

using TriPlusII.CmDDK.Common;
using Brimerel.TriPlusII.CmDDK.Properties;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Managers;
using Brimerel.TriPlusII.Views;
using Brimerel.TriPlusII.Utilities;



namespace Brimerel.TriPlusII.CmDDK
{

    /// <summary>
    /// This class contains the driver configuration for the Brimerel TriPlusII Sampler.
    /// The configuration information is stored in the following XML format:
    ///
    /// <Configuration>
    ///     <Driver>
    ///         <Device name="TriPlusRSH_Autosampler">
    ///             <Parameter name="DataInfo">...</Parameter>
    ///             <Parameter name="Device Name">...</Parameter>
    ///             <Parameter name="ConfigurationSettings">...</Parameter>
    ///         </Device>
    ///     </Driver>
    /// </Configuration>
    /// </summary>
    // The CustomIconAttribute is used to find the icon that Chromeleon displays
    // in the device configuration dialog box.
    [CustomIcon("TriPlusII.bmp")]
    // The DriverIDAttribute marks this class as the configuration class for the
    // specified driver. The string must match the driver ID attribute of the
    // corresponding control class exactly.
    [DriverID("Brimerel.TriPlusRSH")]
    public class DriverConfig : IConfigurationPlugin, IConfigurationDescriptors
    {
        /// <summary>
        /// Help topic opened from the dialog's help request, cast to HelpTopics.TopicId when the
        /// help system is called.
        /// </summary>
        private const int ConfigurationHelpTopicId = 507;

        //member variables
        private XmlNode m_ConfigurationNode = null;
        /// <summary>
        /// These three nodes belong to the XmlDocument built by the Configuration setter. They stay
        /// null until that setter has run, and the getter writes straight into them.
        /// </summary>
        private XmlNode m_DeviceNameNode = null;
        private XmlNode m_DataInfoNode = null;
        private XmlNode m_ConfigurationSettingsNode = null;
        /// <summary>
        /// Parsed copy of the whole configuration; parameters are read and written by name on
        /// Devices[0].
        /// </summary>
        private ConfigurationValue m_ConfigurationValue = new ConfigurationValue();

        /// <summary>
        /// Connection data edited by the dialog; serialized whole into the DataInfo parameter.
        /// </summary>
        private TriPlusIIConfigurationData m_DataInfo = new TriPlusIIConfigurationData();

        /// <summary>
        /// Instrument settings, serialized into the ConfigurationSettings parameter; its InstID is
        /// used when a virtual terminal is opened.
        /// </summary>
        private ConfigurationSettingsValue m_ConfigurationSettings = new ConfigurationSettingsValue();

        /// <summary>
        /// Set in ShowConfigurationDialog and used by every handler that talks to the instrument;
        /// null until then.
        /// </summary>
        private IConfigSendReceive m_SendReceive = null;

        private HelpManager m_HelpManager;


        public DriverConfig()
        {
            m_HelpManager = new HelpManager();
        }

        /// <summary>
        /// This function returns device information in string.
        /// This information is designed to be user readable as it is
        /// included in the configuration report when saving the configuration to disk.
        /// </summary>
        string IConfigurationPlugin.ConfigurationReport
        {
            get
            {
                // The device name comes from the stored Device Name parameter, while the other
                // lines come from m_DataInfo. Two info items A and B give "\tName:
                // X\r\n\tA\r\n\tB".
                string result = "\t" + Resources.Method_Parameter_DeviceName + ": " + m_ConfigurationValue.Driver.Devices[0].GetParValue("Device Name");

                IList<string> infoList = m_DataInfo.GetText();

                foreach (string item in infoList)
                {
                    result = result + "\r\n\t" + item;
                }

                return result;
            }
        }

        /// <summary>
        /// This property is used by Chromeleon to read/write configuration as XML-formatted string
        /// </summary>
        string IConfigurationPlugin.Configuration
        {
            get
            {
                // The output is built from the cached XML nodes, not from m_ConfigurationValue, so
                // these three writes are what carry dialog edits back to the host.
                m_DataInfoNode.InnerText = m_DataInfo.ToString();
                m_ConfigurationSettingsNode.InnerText = m_ConfigurationSettings.ToString();
                // Spaces become underscores, e.g. "Sampler 1" is written as "Sampler_1"; the
                // setter reads the name back without undoing this.
                m_DeviceNameNode.InnerText = m_DataInfo.DeviceName.Replace(" ", "_");

                return m_ConfigurationNode.OuterXml;
            }
            set
            {
                try
                {
                    // With an empty value, the value objects keep their previous contents.
                    if (!string.IsNullOrEmpty(value))
                    {
                        m_ConfigurationValue = (ConfigurationValue)ValueObjectBase.Deserialize(typeof(ConfigurationValue), value);

                        // The DataInfo parameter holds a whole serialized
                        // TriPlusIIConfigurationData as text nested inside the configuration XML.
                        string info = m_ConfigurationValue.Driver.Devices[0].GetParValue("DataInfo");
                        m_DataInfo = (TriPlusIIConfigurationData)ValueObjectBase.Deserialize(typeof(TriPlusIIConfigurationData), info);
                        // The name stored in the separate Device Name parameter overrides whatever
                        // the deserialized data carried.
                        m_DataInfo.DeviceName = m_ConfigurationValue.Driver.Devices[0].GetParValue("Device Name");

                        string setting = m_ConfigurationValue.Driver.Devices[0].GetParValue("ConfigurationSettings");
                        m_ConfigurationSettings = (ConfigurationSettingsValue)ValueObjectBase.Deserialize(typeof(ConfigurationSettingsValue), setting);
                    }

                    // The same string is parsed a second time into an editable XmlDocument, so the
                    // getter can change parameter values in place and return the rest of the XML
                    // unchanged.
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(value);

                    m_ConfigurationNode = xmlDoc.SelectSingleNode("/Configuration");
                    // Each XPath selects one Parameter by name under the Device named
                    // TriPlusRSH_Autosampler. SelectSingleNode returns null when nothing matches,
                    // and the getter needs all three nodes.
                    m_DeviceNameNode = m_ConfigurationNode.SelectSingleNode("Driver/Device[@name=\"TriPlusRSH_Autosampler\"]/Parameter[@name=\"Device Name\"]");
                    m_DataInfoNode = m_ConfigurationNode.SelectSingleNode("Driver/Device[@name=\"TriPlusRSH_Autosampler\"]/Parameter[@name=\"DataInfo\"]");
                    m_ConfigurationSettingsNode = m_ConfigurationNode.SelectSingleNode("Driver/Device[@name=\"TriPlusRSH_Autosampler\"]/Parameter[@name=\"ConfigurationSettings\"]");
                }
                catch (Exception se)
                {
                    // The exception is logged and traced, then rethrown so the host sees the
                    // failure.
                    LogUtility.LogError(se);
                    Trace.WriteLine(se.Message);
                    throw se;
                }

            }
        }

        /// <summary>
        /// This function shows the instrument configuration dialog.
        /// </summary>
        /// <param name="configDriverExchange">Configuration Driver Exchange Interface</param>
        /// <returns>Ok and Cancel button clicked (true) false</returns>
        public bool ShowConfigurationDialog(IConfigDriverExchange configDriverExchange)
        {
            // The as-cast yields null when the exchange object does not implement
            // IConfigSendReceive.
            m_SendReceive = configDriverExchange as IConfigSendReceive;
            int result = LaunchConfigDialog(configDriverExchange.ParentWindow);

            // Only OK counts as accepted; LaunchConfigDialog returns DialogResult.None on cancel
            // and on any caught exception.
            if (result == (int)DialogResult.OK)
                return true;
            else
                return false;
        }

        public string ConnectInfo
        {
            get
            {
                // The IP address and the text form of the instrument mode are joined with a
                // hyphen.
                return m_DataInfo.IPAddressString + "-" + EnumToStringUtility.EnumToString(m_DataInfo.InstrumentMode);
            }
        }


        public string InstrumentInfo(InstrumentID instID)
        {
            // Gives an empty string for every instrument ID.
            return string.Empty;
        }

        public int LaunchConfigDialog(IWin32Window parent)
        {
            try
            {
                using (ConfigurationDialog dlg = new ConfigurationDialog())
                {
                    dlg.AppEnvironment = new AppEnvironment();
                    dlg.AppEnvironment.InstID = 20;

                    dlg.IsAutoLoadAndSave = false;

                    // The dialog edits the m_DataInfo object handed in here; the result is read
                    // back from the same manager after OK.
                    dlg.ConfigurationManager.DataInfo = m_DataInfo;
                    dlg.IsDirectServerAccess = false;
                    dlg.IsCheckAvailability = true;
                    dlg.ShowExtractInjectionButton(true);
                    dlg.ShowDeviceName(true);

                    dlg.IsProcessOnHelpRequested = true;
                    dlg.ShowHelpButton(true);

                    dlg.ShowToolMenu(true);

                    // Help File & TopicID
                    dlg.HelpFileName = string.Empty;
                    dlg.HelpTopicID = string.Empty;

                    // Events registration.
                    dlg.CheckAvailibility += dlg_CheckAvailibility;
                    // The handlers are attached before ShowDialog, so they fire while the modal
                    // dialog is open and send through m_SendReceive.
                    dlg.ShowVirtualTerminal += dlg_ShowVirtualTerminal;
                    dlg.ShowTrayConfiguration += dlg_ShowTrayConfiguration;
                    dlg.ShowHelpRequest += dlg_ShowHelpRequest;

                    if (dlg.ShowDialog(parent) == DialogResult.OK)
                    {
                        // The edited data replaces m_DataInfo, and the DataInfo parameter in
                        // m_ConfigurationValue is updated to match.
                        m_DataInfo = dlg.ConfigurationManager.DataInfo;

                        m_ConfigurationValue.Driver.Devices[0].SetParValue("DataInfo", m_DataInfo.ToString());

                        // Update Instrument Settings
                        string data = string.Empty;
                        SendReceiveCmdValue cmd = new SendReceiveCmdValue();

                        Cursor currentCursor = Cursor.Current;
                        Cursor.Current = Cursors.WaitCursor;
                        try
                        {
                            // A Shutdown command follows acceptance. A failure here is only
                            // logged, the cursor is restored in finally, and OK is still returned.
                            cmd.Type = (int)Cmd_Type.Shutdown;
                            cmd.Data = string.Empty;
                            m_SendReceive.SendReceive(cmd.ToString(), ref data);
                        }
                        catch (Exception exception)
                        {
                            LogUtility.LogError(exception);
                        }
                        finally
                        {
                            Cursor.Current = currentCursor;
                        }

                        return (int)DialogResult.OK;
                    }
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
            }

            // Reached on cancel or after an exception, both of which map to DialogResult.None.
            return (int)DialogResult.None;
        }

        private void dlg_ShowHelpRequest(object sender, DataEventArgs args)
        {
            // The sender is cast to Control so its window handle can be passed to the help system.
            m_HelpManager.CallHelpSystem(((Control)sender).Handle, (HelpTopics.TopicId)ConfigurationHelpTopicId);
        }

        private void dlg_ShowTrayConfiguration(object sender, DataEventArgs args)
        {
            try
            {
                string result = string.Empty;
                SendReceiveCmdValue cmd = new SendReceiveCmdValue();

                Cursor currentCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    // Connect is sent with the dialog's current, possibly unsaved data rather than
                    // m_DataInfo.
                    cmd.Type = (int)Cmd_Type.Connect;

                    ConfigurationDialog dlg = sender as ConfigurationDialog;
                    cmd.Data = dlg.ConfigurationManager.DataInfo.ToString();
                    m_SendReceive.SendReceive(cmd.ToString(), ref result);
                }
                catch (Exception exception)
                {
                    LogUtility.LogError(exception);
                }
                finally
                {
                    Cursor.Current = currentCursor;
                }

                // The reply must be boolean text such as "True". If sending failed, result is
                // still empty, bool.Parse throws FormatException, and the outer catch logs it
                // without showing the error box.
                if (bool.Parse(result))
                {
                    // Need to update tray type first.
                    // Query the tray type.
                    string trayTypeString = string.Empty;
                    // A progress display and wait cursor cover the module-configuration query;
                    // both are undone in finally even when the query throws.
                    UIUtility.ShowProgressUI();
                    currentCursor = Cursor.Current;
                    Cursor.Current = Cursors.WaitCursor;
                    try
                    {
                        cmd = new SendReceiveCmdValue();
                        cmd.Type = (int)Cmd_Type.GetModuleConfiguration;
                        m_SendReceive.SendReceive(cmd.ToString(), ref trayTypeString);
                    }
                    catch (Exception exception)
                    {
                        LogUtility.LogError(exception);
                    }
                    finally
                    {
                        Cursor.Current = currentCursor;
                        UIUtility.HideProgressUI();
                    }

                    // The tray string is passed by ref and may be replaced. Only when the call
                    // returns true is the resulting string sent back with SetModuleConfiguration,
                    // and that reply is not examined.
                    if (MethodExecutionManager.PrepareShowTrayConfiguration2(ref trayTypeString))
                    {
                        result = string.Empty;
                        cmd = new SendReceiveCmdValue();
                        cmd.Type = (int)Cmd_Type.SetModuleConfiguration;
                        cmd.Data = trayTypeString;
                        m_SendReceive.SendReceive(cmd.ToString(), ref result);
                    }
                }
                else
                {
                    // Shown when the instrument answered false to Connect.
                    string message = ResourceUtility.GetString(@"Configuration_CheckAvailabilityFail");
                    MessageBox.Show(message,
                                    ResourceUtility.GetString(@"General_DeviceName"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
                Trace.WriteLine(exception.Message);
            }
        }

        private void dlg_ShowVirtualTerminal(object sender, DataEventArgs args)
        {
            try
            {
                string result = string.Empty;
                SendReceiveCmdValue cmd = new SendReceiveCmdValue();

                Cursor currentCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    // This Connect step uses the same sequence as the tray handler: the dialog's
                    // data, a wait cursor, and errors logged only.
                    cmd.Type = (int)Cmd_Type.Connect;

                    ConfigurationDialog dlg = sender as ConfigurationDialog;
                    cmd.Data = dlg.ConfigurationManager.DataInfo.ToString();
                    m_SendReceive.SendReceive(cmd.ToString(), ref result);
                }
                catch (Exception exception)
                {
                    LogUtility.LogError(exception);
                }
                finally
                {
                    Cursor.Current = currentCursor;
                }

                if (bool.Parse(result))
                {
                    // Get Server Name
                    cmd.Type = (int)Cmd_Type.ServerName;
                    cmd.Data = string.Empty;
                    m_SendReceive.SendReceive(cmd.ToString(), ref result);

                    // Create Virtual Terminal
                    VirtualInstrumentManager mgr = new VirtualInstrumentManager();
                    // The manager takes its instance ID from the stored instrument settings and
                    // connects to the server directly rather than through the net service.
                    // Initialize runs before its service proxy is queried below.
                    mgr.AppEnvironment.InstID = m_ConfigurationSettings.InstID;
                    mgr.ServerName = result.ToString();
                    mgr.IsDirectAccessServer = true;
                    mgr.IsUseNetService = false;

                    mgr.Initialize();

                    // The terminal application gets the sampler type as an int and whether a
                    // virtual terminal is already connected, and it runs on its own thread.
                    UIUtility.ShowTerminalAppOnNewThread(mgr,
                                                            mgr.AppEnvironment,
                                                            (int)m_DataInfo.TriPlusType,
                                                            mgr.TriPlusIIVirtualInstrumentServiceProxy.IsVirtualTerminalConnected(),
                                                            false);
                }
                else
                {
                    string message = ResourceUtility.GetString(@"Configuration_CheckAvailabilityFail");
                    MessageBox.Show(message,
                                    ResourceUtility.GetString(@"General_DeviceName"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                }
            }
            catch (Exception exception)
            {
                // Unlike the tray handler, failures here are logged but not traced.
                LogUtility.LogError(exception);
            }
        }

        /// <summary>
        /// Sends the current connection data with GetInstrumentSettings, then stores the reply in
        /// both m_ConfigurationSettings and the ConfigurationSettings parameter.
        /// </summary>
        private void GetInstrumentSettings()
        {
            try
            {
                LogUtility.LogMessage(@"*** DriverConfig::GetInstrumentSettings");
                string result = string.Empty;
                SendReceiveCmdValue cmd = new SendReceiveCmdValue();
                cmd.Type = (int)Cmd_Type.GetInstrumentSettings;
                cmd.Data = m_DataInfo.ToString();
                m_SendReceive.SendReceive(cmd.ToString(), ref result);

                if (!string.IsNullOrEmpty(result))
                {
                    m_ConfigurationSettings = (ConfigurationSettingsValue)ValueObjectBase.Deserialize(typeof(ConfigurationSettingsValue), result);
                }
                else
                {
                    // An empty reply resets the settings instead of keeping the previous ones, so
                    // the stored parameter still changes.
                    m_ConfigurationSettings.Reset();
                }

                m_ConfigurationValue.Driver.Devices[0].SetParValue("ConfigurationSettings", m_ConfigurationSettings.ToString());
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
                Trace.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Answers the dialog's availability check through args.OutData; args.Data must be a
        /// TriPlusIIConfigurationData.
        /// </summary>
        void dlg_CheckAvailibility(object sender, DataEventArgs args)
        {
            Cursor currentCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                LogUtility.LogMessage("*** DriverConfig::CheckAvailability");


                string result = string.Empty;
                SendReceiveCmdValue cmd = new SendReceiveCmdValue();
                cmd.Type = (int)Cmd_Type.CheckAvailability;
                cmd.Data = ((TriPlusIIConfigurationData)args.Data).ToString();
                m_SendReceive.SendReceive(cmd.ToString(), ref result);

                if (!string.IsNullOrEmpty(result))
                {
                    // Any non-empty reply must be boolean text; otherwise bool.Parse throws, the
                    // catch logs it, and OutData is left as it was.
                    args.OutData = bool.Parse(result);
                }
                else
                {
                    // An empty reply counts as not available.
                    args.OutData = false;
                }
            }
            catch (Exception exception)
            {
                LogUtility.LogError(exception);
                Trace.WriteLine(exception.Message);
            }
            finally
            {
                Cursor.Current = currentCursor;
            }
        }
    }
}
