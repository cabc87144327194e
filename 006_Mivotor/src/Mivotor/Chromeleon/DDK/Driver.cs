using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.DDK
{
  /// <summary>
  /// Marks the driver class (and its configuration class) of a driver assembly; the host finds the
  /// driver by this id.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class DriverIDAttribute : Attribute
  {
    private readonly string m_DriverID;

    public DriverIDAttribute(string driverID)
    {
      m_DriverID = driverID;
    }

    public string DriverID
    {
      get { return m_DriverID; }
    }
  }

  /// <summary>
  /// The timebases (instruments) a driver's devices can belong to; one bit each, combined in an
  /// instrument map. One name a bit, so Enum.GetValues lists each instrument once.
  /// </summary>
  public enum InstrumentID
  {
    Ins1 = 0x1,
    Ins2 = 0x2,
    Ins3 = 0x4,
    Ins4 = 0x8,
    Ins5 = 0x10,
    Ins6 = 0x20,
    Ins7 = 0x40,
    Ins8 = 0x80,
    Ins9 = 0x100,
    Ins10 = 0x200,
    Ins11 = 0x400,
    Ins12 = 0x800,
    Ins13 = 0x1000,
    Ins14 = 0x2000,
    Ins15 = 0x4000,
    Ins16 = 0x8000,
  }

  /// <summary>
  /// The other names drivers use for the same bits (Instrument1 is Ins1, ...). They are not members
  /// of the enum, so they add no second entry for an instrument to Enum.GetValues.
  /// </summary>
  public static class InstrumentIDNames
  {
    extension(InstrumentID)
    {
      public static InstrumentID Instrument1 => InstrumentID.Ins1;
      public static InstrumentID Instrument2 => InstrumentID.Ins2;
      public static InstrumentID Instrument3 => InstrumentID.Ins3;
      public static InstrumentID Instrument4 => InstrumentID.Ins4;
      public static InstrumentID Instrument5 => InstrumentID.Ins5;
      public static InstrumentID Instrument6 => InstrumentID.Ins6;
      public static InstrumentID Instrument7 => InstrumentID.Ins7;
      public static InstrumentID Instrument8 => InstrumentID.Ins8;
      public static InstrumentID Instrument9 => InstrumentID.Ins9;
      public static InstrumentID Instrument10 => InstrumentID.Ins10;
      public static InstrumentID Instrument11 => InstrumentID.Ins11;
      public static InstrumentID Instrument12 => InstrumentID.Ins12;
      public static InstrumentID Instrument13 => InstrumentID.Ins13;
      public static InstrumentID Instrument14 => InstrumentID.Ins14;
      public static InstrumentID Instrument15 => InstrumentID.Ins15;
      public static InstrumentID Instrument16 => InstrumentID.Ins16;
    }
  }

  /// <summary>The instruments a driver serves and their names.</summary>
  public interface IInstrumentInfo
  {
    int InstrumentMap { get; }
    string GetInstrumentName(InstrumentID id);
  }

  /// <summary>A driver: the host sets its configuration, then calls Init, Connect, Disconnect, Exit.</summary>
  public interface IDriver
  {
    string Configuration { get; set; }
    void Init(IDDK ddk);
    void Exit();
    void Connect();
    void Disconnect();
  }

  /// <summary>A driver that answers text requests (from its configuration page or the host).</summary>
  public interface IDriverSendReceive
  {
    void OnSendReceive(IDDK ddk, string inputString, out string outputString);
  }

  /// <summary>A driver that answers XML requests from the host.</summary>
  public interface IDriverGenericXmlRequest
  {
    /// <summary>Answers an XML request of the host (e.g. a panel's custom XML) with an XML reply.</summary>
    void OnGenericXmlRequest(IDDK cmDDK, string inputString, out string outputString);
  }

  public class InstrumentNameChangedArgs : EventArgs
  {
    public InstrumentNameChangedArgs(InstrumentID id, string newName)
    {
      ID = id;
      NewName = newName;
    }

    public InstrumentID ID { get; }
    public string NewName { get; }
  }

  public delegate void InstrumentNameChangedHandler(InstrumentNameChangedArgs args);

  /// <summary>The host's side, handed to a driver in Init: makes the symbols a driver publishes.</summary>
  public interface IDDK
  {
    IDevice CreateDevice(string name, string helpText);
    IDevice CreateDeviceOnInstrument(string name, string helpText, long instrumentID);
    IChannel CreateChannel(string name, string helpText, IType signalType);
    IChannel CreateChannelOnInstrument(string name, string helpText, IType signalType, long instrumentID);
    /// <summary>A device shared by two timebases (instrument maps); the handler compares their programs.</summary>
    IDevice CreateGCDualDevice(string name, string helpText, long[] instrumentMaps, string[] labels, CompareProgramsEventHandler comparePrograms);
    IPDAChannel CreatePDAChannel(string name, string helpText, ITypeDouble signalType, ITypeDouble wavelengthType,
      ITypeDouble bandwidthType, ITypeDouble bunchWidthType, int bufferSize, PDAWriteMode writeMode);

    ITypeInt CreateInt(int minimum, int maximum);
    ITypeInt CreateInt(long minimum, long maximum);
    ITypeDouble CreateDouble(double minimum, double maximum, int digits);
    ITypeString CreateString(int maxLength);

    IAdcPort_Provider CreateAdcPort(IPortProvidingDriver provider, string name, int maxDataRate, double[] dataRates);
    IRelayPort_Provider CreateRelayPort(IPortProvidingDriver provider, string name);
    IInputPort_Provider CreateInputPort(IPortProvidingDriver provider, string name);

    int? InstrumentMap { get; }
    /// <summary>The version of the host program.</summary>
    System.Diagnostics.FileVersionInfo ServerVersion { get; }
    string GetInstrumentName(InstrumentID id);

    void AuditMessage(AuditLevel level, string text);
    /// <summary>Disconnects the whole driver, as when the user disconnects it.</summary>
    void Disconnect();

    event CommandEventHandler OnPreflightDisconnect;
    event InstrumentNameChangedHandler OnInstrumentNameChanged;
  }

  /// <summary>What a configuration dialog gets from the host.</summary>
  public interface IConfigDriverExchange
  {
    IWin32Window ParentWindow { get; }
    string UserID { get; }
    bool DebugMode { get; }
  }

  /// <summary>Lets a configuration dialog talk to its running driver (IDriverSendReceive).</summary>
  public interface IConfigSendReceive : IConfigDriverExchange
  {
    void SendReceive(string inputString, ref string outputString);
  }
}
