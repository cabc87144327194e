using System;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.DDK
{
  /// <summary>
  /// A port: one driver (the provider) lends a relay, an input or an analog-to-digital converter to
  /// another driver (the user) through the host.
  /// </summary>
  public interface IPort
  {
    string DriverName { get; }
    string PortName { get; }
  }

  /// <summary>A driver that provides ports; the host calls InitPorts before Init.</summary>
  public interface IPortProvidingDriver
  {
    void InitPorts(IDDK ddk);
  }

  /// <summary>A driver that uses ports.</summary>
  public interface IPortUsingDriver
  {
  }

  /// <summary>The user's side of a port.</summary>
  public interface IPort_User : IPort
  {
  }

  /// <summary>The user's side of a generic port: a text link to an instrument that another driver lends.</summary>
  public interface IGenericPort_User : IPort_User
  {
    bool IsOpen { get; }
    /// <summary>Sends a request and waits for the answer; false when none came within the timeout.</summary>
    bool SendReceive(string request, out string response, int timeoutMs);
    /// <summary>True while the instrument of the providing driver runs.</summary>
    bool ProviderIsRunning { get; }
  }

  /// <summary>A host that lends the generic ports of other drivers to a using driver (null when it has none of that name).</summary>
  public interface IGenericPortHost
  {
    IGenericPort_User GetGenericPort(IPortUsingDriver user, string portName);
  }

  public delegate void PortEventHandler(IPort port);
  public delegate void PortPreflightEventHandler(IPort port, IRunContext runContext, RetentionTime time);
  public delegate void PortDataRateEventHandler(IPort port, double newDataRate);
  public delegate void PortPreflightDataRateEventHandler(IPort port, IRunContext runContext, RetentionTime time, double newDataRate);
  public delegate void IRelayPort_Provider_Handler_VB(bool newStatus);

  /// <summary>The provider's side of an analog-to-digital converter port: the provider pushes data.</summary>
  public interface IAdcPort_Provider : IPort
  {
    void PushData(int[] data);
    void SetTimeStep(int factor, int divisor);
    void SetStandardSignalFactor(double factor);
    event PortEventHandler OnAcquisitionOn;
    event PortEventHandler OnAcquisitionOff;
    event PortPreflightEventHandler OnPreflightAcquisitionOn;
    event PortDataRateEventHandler OnSetDataCollectionRate;
    event PortPreflightDataRateEventHandler OnPreflightSetDataCollectionRate;
  }

  /// <summary>The provider's side of a relay port: the user switches it, the provider reports its state.</summary>
  public interface IRelayPort_Provider : IPort
  {
    void Update(bool status);
    event IRelayPort_Provider_Handler_VB OnSetStatus;
  }

  /// <summary>The provider's side of a digital input port.</summary>
  public interface IInputPort_Provider : IPort
  {
    void Update(bool status);
  }
}
