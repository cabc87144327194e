// Stands in for the instrument vendor's common driver library (Agilent.ICF.Common): the data service a
// driver hands the control framework (its directory, the user and the instrument it works for), and the
// check that the driver's customization files are installed. Built on a host's send/receive channel, it
// passes the views' requests on.
using System;
using System.IO;
using Agilent.InstrumentControl.Interface;

namespace Agilent.ICF.Common
{
  public class DriverData : IICDataService, IICSendReceiveService
  {
    private readonly SendReceiveProvider m_SendReceive;

    public DriverData(SendReceiveProvider sendReceive) : this(string.Empty)
    {
      m_SendReceive = sendReceive;
    }

    public DriverData(string dataDirectory)
    {
      DataDirectory = dataDirectory;
      UserInfo = string.Empty;
      InstrumentInfo = string.Empty;
    }

    public string DataDirectory { get; private set; }
    public string UserInfo { get; private set; }
    public string InstrumentInfo { get; private set; }

    /// <summary>The driver's answer; empty without a send/receive channel.</summary>
    public string SendReceive(string request)
    {
      return m_SendReceive == null ? string.Empty : m_SendReceive.SendReceive(request);
    }

    public void SetUserInfo(string userInfo)
    {
      UserInfo = userInfo ?? string.Empty;
    }

    public void SetInstrumentInfo(string instrumentInfo)
    {
      InstrumentInfo = instrumentInfo ?? string.Empty;
    }
  }
}

namespace Agilent.ICF
{
  /// <summary>Checks that the driver's customization files lie beside it.</summary>
  public static class ApplicationCustomizationChecker
  {
    public const string DataDictionaryFile = "DriverDataDictionary.xml";

    /// <summary>Throws FileNotFoundException naming the first file that is missing.</summary>
    public static void Check()
    {
      string directory = Path.GetDirectoryName(typeof(ApplicationCustomizationChecker).Assembly.Location);
      string file = Path.Combine(directory, DataDictionaryFile);
      if (!File.Exists(file))
        throw new FileNotFoundException("The driver data dictionary is missing: " + file, file);
    }
  }
}
