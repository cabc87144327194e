// Stands in for the instrument host: the ports a driver provides (relay, input, analog-to-digital converter).
using System;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.Chromeleon.InstrumentHost
{
  internal abstract class HostPort : IPort, IPort_User
  {
    protected readonly InstrumentHost m_Host;

    protected HostPort(InstrumentHost host, string driverName, string portName)
    {
      m_Host = host;
      DriverName = driverName;
      PortName = portName;
    }

    public string DriverName { get; }
    public string PortName { get; }
  }

  internal class HostAdcPort : HostPort, IAdcPort_Provider
  {
    private int m_Points;

    public HostAdcPort(InstrumentHost host, string driverName, string portName)
      : base(host, driverName, portName)
    {
    }

    public event PortEventHandler OnAcquisitionOn;
    public event PortEventHandler OnAcquisitionOff;
    public event PortPreflightEventHandler OnPreflightAcquisitionOn;
    public event PortDataRateEventHandler OnSetDataCollectionRate;
    public event PortPreflightDataRateEventHandler OnPreflightSetDataCollectionRate;

    public void PushData(int[] data)
    {
      m_Points += data.Length;
      m_Host.Log(string.Format("port {0}: +{1} points (total {2})", PortName, data.Length, m_Points));
    }

    public void SetTimeStep(int factor, int divisor)
    {
      m_Host.Log(string.Format("port {0}: time step {1}/{2}", PortName, factor, divisor));
    }

    public void SetStandardSignalFactor(double factor)
    {
      m_Host.Log(string.Format("port {0}: signal factor {1}", PortName, factor));
    }

    /// <summary>Acts as the port's user: switches acquisition on or off.</summary>
    internal void Acquire(bool on)
    {
      PortEventHandler handlers = on ? OnAcquisitionOn : OnAcquisitionOff;
      if (on)
        m_Points = 0;
      if (handlers != null)
        handlers(this);
    }

    internal void SetDataCollectionRate(double rate)
    {
      if (OnSetDataCollectionRate != null)
        OnSetDataCollectionRate(this, rate);
    }
  }

  internal class HostRelayPort : HostPort, IRelayPort_Provider
  {
    public HostRelayPort(InstrumentHost host, string driverName, string portName)
      : base(host, driverName, portName)
    {
    }

    public event IRelayPort_Provider_Handler_VB OnSetStatus;

    public void Update(bool status)
    {
      m_Host.Log(string.Format("port {0} = {1}", PortName, status ? "closed" : "open"));
    }

    /// <summary>Acts as the port's user: switches the relay.</summary>
    internal void Switch(bool status)
    {
      if (OnSetStatus != null)
        OnSetStatus(status);
    }
  }

  internal class HostInputPort : HostPort, IInputPort_Provider
  {
    public HostInputPort(InstrumentHost host, string driverName, string portName)
      : base(host, driverName, portName)
    {
    }

    public void Update(bool status)
    {
      m_Host.Log(string.Format("port {0} = {1}", PortName, status ? "high" : "low"));
    }
  }
}
