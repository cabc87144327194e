/*
 * Chromeleon driver entry point. It keeps the configuration XML, owns one Device, and forwards
 * Init, InitPorts, Connect and Disconnect to it. Before Init and Connect it scans for attached A2D
 * units and loads firmware into any that lack it. It also answers three text commands over
 * send/receive: listing demo files, listing unit serial numbers, or forcing the firmware scan.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Mivotor.Chromeleon.DDK;
using MadWizard.WinUSBNet;

namespace Brimerel.A2D
{
  [DriverID("Brimerel.A2D")]
  public sealed class Driver : IDriver, IDriverSendReceive, IPortProvidingDriver, IDisposable
  {
    #region Fields

    private String m_OriginalConfiguration;
    private readonly Configuration m_configuration = new Configuration();
    private Device m_device;

    #endregion // Fields

    #region Constructor / Destructor / Dispose

    public Driver()
    {
      // Starts from the XML of a default configuration, until Chromeleon assigns its own.
      m_OriginalConfiguration = m_configuration.Xml;
      m_device = new Device();
    }

    public void Dispose()
    {
      Dispose(true);
    }

    private void Dispose(bool dispose)
    {
      if (dispose && m_device != null)
      {
        m_device.Dispose();
        m_device = null;
      }
    }

    #endregion // Constructor / Destructor / Dispose

    #region IDriver

    /// <summary>
    /// The configuration string
    /// </summary>
    public String Configuration
    {
      // Returns the string exactly as last assigned, not one re-serialised from m_configuration.
      // The setter parses that same string into m_configuration.
      get { return m_OriginalConfiguration; }
      set { m_configuration.Xml = m_OriginalConfiguration = value; }
    }

    ///<summary>
    /// Chromeleon will call this method to initialise this instrument
    ///</summary>
    public void Init(IDDK ddk)
    {
      EnumerateAndDownload();
      if (m_device != null)
      {
        m_device.Create(ddk, m_configuration);
      }
    }

    ///<summary>
    /// Chromeleon will call this method to exit this instrument
    ///</summary>
    public void Exit()
    {
      // After this, Init, Connect, Disconnect and InitPorts skip their work because of their null
      // checks.
      m_device.Dispose();
      m_device = null;
    }

    ///<summary>
    /// Called by Chromeleon to connect to the devices
    ///</summary>
    public void Connect()
    {
      EnumerateAndDownload();
      if (m_device != null)
      {
        m_device.Connect();
      }
    }

    ///<summary>
    /// Called by Chromeleon to disconnect the devices
    ///</summary>
    public void Disconnect()
    {
      if (m_device != null)
      {
        m_device.Disconnect();
      }
    }


    /// <summary>
    /// A method to send / receive messages from and to the driver
    /// </summary>
    public void OnSendReceive(IDDK ddk, String inputString, out String outputString)
    {
      StringBuilder sb = new StringBuilder();
      // Commands are matched case-insensitively with the invariant culture. Unknown commands, and
      // DownloadFirmware, return an empty string.
      if (String.Compare("GetDemoFiles", inputString, true, CultureInfo.InvariantCulture) == 0)
      {
        ListDemoFiles(sb);
      }
      else if (String.Compare("GetA2Ds", inputString, true, CultureInfo.InvariantCulture) == 0)
      {
        ListA2DSerialNumbers(sb);
      }
      else if (String.Compare("DownloadFirmware", inputString, true, CultureInfo.InvariantCulture) == 0)
      {
        EnumerateAndDownload();
      }
      outputString = sb.ToString();
    }


    /// <summary>
    /// It instructs the driver to create ports (e.g. input and output ports).
    /// </summary>
    public void InitPorts(IDDK ddk)
    {
      if (m_device != null)
      {
        m_device.CreatePorts(ddk, this, m_configuration);
      }
    }

    #endregion // IDriver

    #region Private Methods
    private void ListA2DSerialNumbers(StringBuilder sb)
    {
      // Each serial number is followed by ";", so two units give "A;B;" and no units give "".
      foreach (String serialNumber in A2DDevice.ListAvailableSerialNumbers())
      {
        sb.Append(serialNumber);
        sb.Append(";");
      }
    }

    private void ListDemoFiles(StringBuilder sb)
    {
      // Demo recordings are the *.a2d files next to the driver assembly, reported by name without
      // extension.
      string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      if (path != null)
      {
        DirectoryInfo d = new DirectoryInfo(path);
        FileInfo[] files = d.GetFiles("*.a2d");
        foreach (FileInfo f in files)
        {
          sb.Append(Path.GetFileNameWithoutExtension(f.Name));
          sb.Append(";");
        }
      }
    }

    private void EnumerateAndDownload()
    {
      USBDeviceInfo[] deviceInfo = A2DDevice.GetDevices();
      foreach (USBDeviceInfo info in deviceInfo)
      {
        // A failure on one unit is swallowed so that the remaining units are still processed.
        try
        {
          Download(info);
        }
        catch (Exception) { }
      }
    }

    private static void Download(USBDeviceInfo usbDeviceInfo)
    {
      A2DDevice dev = new A2DDevice(usbDeviceInfo);
      if (!dev.HasFirmware)
      {
        dev.DownloadFirmware();
      }
      dev.Dispose();
      // Pauses 2 s after each unit, whether or not firmware was sent, so three attached units add
      // about 6 s to Init or Connect.
      Thread.Sleep(2000);
    }
    #endregion // Private methods
  }
}
